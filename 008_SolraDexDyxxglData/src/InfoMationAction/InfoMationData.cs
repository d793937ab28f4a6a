/*
 * Turns delimited strings from the caller into INSERT and UPDATE statements on information-set
 * tables. BatchAddInfoData and BatchUpateInfoData send one statement per person id straight to
 * DataSource, keyed on the a00 column and, where given, an ID column. InfoDataCommon parses
 * records of "field=value" pairs and looks up each field's type with s_FieldsDefineDao. It then
 * hands the typed list to an InfosetData object, which performs the insert or update. Afterwards
 * it gathers the main keys and record ids and reports them, with the procedure calls and handle
 * types, through ObbevikCommon.obbevik.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using HandleTypes = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes;

namespace SolraDex.Dyxxgl.Data.InfoMationAction
{
    #region 批量增加人员信息
    /// <summary>
    /// 批量增加数据
    /// </summary>
    class BatchAddInfoData
    {
        /// <summary>
        /// 为每个人员在指定表中增加一条记录
        /// </summary>
        /// <param name="personId"></param>
        /// <param name="insertValue"></param>
        /// <param name="tableId"></param>
        public  void InsertValue(string personId, string insertValue, string tableId)
        {
            // personId is a comma list; the empty entries left by leading, trailing or doubled
            // commas are skipped.
            string[] personArry = personId.Split(',');
            string insertSql = "";
            string previosId = "";
            for (int i = 0; i < personArry.Length; i++)
            {
                if (personArry[i] != "")
                {
                    // Only a repeat of the immediately preceding id is skipped, so "p1,p1,p2,p1"
                    // runs three inserts: p1, p2, then p1 again.
                    if (previosId == "" || previosId != personArry[i])
                    {
                        insertSql = CreateInsertSql(insertValue, tableId, personArry[i]);
                        DataSource.ExecuteNonQuery(insertSql);
                    }
                    previosId = personArry[i];
                }
            }
        }

        /// <summary>
        /// 生成批量生成的SQL
        /// </summary>
        /// <param name="_value"></param>
        /// <param name="_tableId"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        private string CreateInsertSql(string _value, string _tableId, string personId)
        {
            string resultSql = "";
            string head = "A00,";
            // The person id always fills the A00 column that head starts with, so every inserted
            // row is keyed by that person.
            string tail = "'" + personId.Replace("'", "''") + "',";
            // _value is a colon list of items. Each item is a comma list whose first part is the
            // column name.
            string[] valueArry = _value.Split(':');
            for (int i = 0; i < valueArry.Length; i++)
            {
                if (valueArry[i] != "")
                {
                    string[] a = valueArry[i].Split(',');
                    head += QuoteName(a[0]) + ",";
                    // When the third part is non-empty the fourth part is the value, otherwise the
                    // second part is. So "c1,Tom,," gives 'Tom' and "c2,x,k,30" gives '30'. An
                    // item needs at least three parts, or four when the third is set, or the
                    // indexer throws.
                    if (a[2] != "")
                    {
                        tail += " '" + a[3].Replace("'", "''") + "',";
                    }
                    else
                    {
                        tail += " '" + a[1].Replace("'", "''") + "',";
                    }
                }
            }
            resultSql = "INSERT INTO " + QuoteName(_tableId) + " (" + head + " ) VALUES (" + tail + ")";
            return resultSql;
        }

        private static string QuoteName(string name)
        {
            // Wraps an identifier in brackets and doubles any closing bracket inside it, so a]b
            // becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }
        /// <summary>
        /// 检查记录
        /// </summary>
        /// <param name="p_id">id集</param>
        /// <param name="tableId">表名</param>
        /// <returns></returns>
        public Hashtable initAdd(string p_id, string tableId) {
            string[] p_idArry = p_id.Split(',');
            Hashtable table = new Hashtable();
            for (int i = 0; i < p_idArry.Length; i++) {
                if (p_idArry[i] != "") {
                    DataTable dt = DataSource.ExecuteQuery("select * from " + QuoteName(tableId) +" where a00 = '" + p_idArry[i].Replace("'", "''")+"'");
                 }
            }
            return table;
        }
    }
        #endregion

    #region 批量修改人员信息

    class BatchUpateInfoData
    {
        /// <summary>
        /// 批量修改人员记录的字段值
        /// </summary>
        /// <param name="personId"></param>
        /// <param name="updaterValue"></param>
        /// <param name="tableId"></param>
        /// <param name="idValue"></param>
        public  void  UpdaterNoExistPerson(string personId, string updaterValue, string tableId,string idValue) 
        {
            string updaterDateSql = "";
            string[] thisPersonId = personId.Split(',');
            string[] thisVlaue = updaterValue.Split(':');
            // Ids are read by the same index as the person list, including empty person entries.
            // So idValue needs at least as many comma parts as personId, and entry i belongs to
            // person i.
            string[] id = idValue.Split(',');
            for (int i = 0; i < thisPersonId.Length; i++)
            {
                if (thisPersonId[i] != "")
                {
                    // Each field item produces its own UPDATE, so n persons with m field items run
                    // n times m statements rather than one per person.
                    for (int j = 0; j < thisVlaue.Length; j++)
                    {
                        if (thisVlaue[j] != "")
                         {
                             string[] thisValueOne = thisVlaue[j].Split(',');
                             // Same value choice as the insert path: the fourth part when the
                             // third is non-empty, otherwise the second.
                             if (thisValueOne[2] != "")
                             {
                                 updaterDateSql = "update " + QuoteName(tableId) + " set " + QuoteName(thisValueOne[0]) + " ='" + thisValueOne[3].Replace("'", "''") + "' where a00 = '" + thisPersonId[i].Replace("'", "''") + "' AND ID = '" + id[i].Replace("'", "''") + "'";
                             }
                             else
                             {
                                 updaterDateSql = "update " + QuoteName(tableId) + " set " + QuoteName(thisValueOne[0]) + " = '" + thisValueOne[1].Replace("'", "''") + "' where a00 = '" + thisPersonId[i].Replace("'", "''") + "' AND ID = '" + id[i].Replace("'", "''") + "'";
                             }
                             DataSource.ExecuteNonQuery(updaterDateSql);
                         }
                    }
                }
            }
        }
        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        public void BatchUpdater(string personId, string tableId, string fldId ,string changeValue,string ID)
        {
            string updaterSql = "";
            string[] personIdArry = personId.Split(',');
            // changeValue and ID are matched to personId by position: person i gets
            // changeValueArry[i] and, when ID is given, IDArry[i].
            string[] changeValueArry = changeValue.Split(',');
            string[] IDArry = ID.Split(',');
            for (int i = 0; i < personIdArry.Length; i++)
            {
                if (personIdArry[i] != "")
                {
                    // The test is on the whole ID string, not on entry i. With ID empty, every row
                    // whose a00 matches the person is updated.
                    if (ID != "")
                    {
                        updaterSql = "update " + QuoteName(tableId) + " set " + QuoteName(fldId) + " = '" + changeValueArry[i].Replace("'", "''") + "' where a00 = '" + personIdArry[i].Replace("'", "''") + "' AND ID = '" + IDArry[i].Replace("'", "''") + "'";
                    }
                    else
                     {
                         updaterSql = "update " + QuoteName(tableId) + " set " + QuoteName(fldId) + " = '" + changeValueArry[i].Replace("'", "''") + "' where a00 = '" + personIdArry[i].Replace("'", "''") + "'";
                    }
                    DataSource.ExecuteNonQuery(updaterSql);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// 采集共享类
    /// 用于采集、修改数据
    /// </summary>
    public class InfoDataCommon
    {

        /// <summary>
        /// 保存采集的信息(增加新记录时所用)
        /// </summary>
        /// <param name="strInfomation">表的数据集</param>
        /// <param name="tableId">表名</param>
        public static bool SaveAddNewInformation(string strInfomation,string tableId)
        {
            // Holds only the result of the last AddNewRecord call; earlier results are overwritten
            // in the loop.
            bool blnFlag = false;

            if (strInfomation != "")
            {
                string strMainKeyValue = "";
                string strNewFldAndValue = "";
                string strFldType = "";
                // Records are separated by ':' and each is a ',' list of field=value pairs. For
                // example, "a00=P1,name=Tom:a00=P2,name=Ann" is two records.
                string[] tableList = strInfomation.Split(':');
                string personql = "";
                // Sized to all records so index i lines up with tableList; empty records that are
                // skipped leave null slots.
                string[] personidArray = new string[tableList.Length];
                string strA00 = "";
                string strPrimaryKeyType = "";
                string StrNewId = "";
                HandleTypes[] HandleTypeLst = new HandleTypes[2];

                for (int i = 0; i < tableList.Length; i++)
                {
                    if (tableList[i] != "")
                    {
                        ArrayList alFldAndValues = new ArrayList();
                        InfosetData objInfoData = new InfosetData();
                        s_FieldsDefineDao objSFieldDao = null;

                        string[] fieldsValueArray = tableList[i].Split(',');
                        for (int j = 0; j < fieldsValueArray.Length; j++)
                        {
                            // A field named a00, b00 or d00 (any case) supplies the main key and
                            // its type. These variables are not reset per record, so a record
                            // without such a field reuses the previous record's key.
                            if ((fieldsValueArray[j].ToString().Split('=')[0].ToLower() == "a00")
                                || (fieldsValueArray[j].ToString().Split('=')[0].ToLower() == "b00")
                                || (fieldsValueArray[j].ToString().Split('=')[0].ToLower() == "d00"))
                            {
                                strMainKeyValue = fieldsValueArray[j].ToString().Split('=')[1];
                                strPrimaryKeyType = fieldsValueArray[j].ToString().Split('=')[0].ToLower();
                            }

                            else
                            {
                                objSFieldDao = new s_FieldsDefineDao();
                                strFldType = objSFieldDao.GetFieldType(tableId, fieldsValueArray[j].ToString().Split('=')[0].ToLower());
                                // Splitting with a limit of 2 keeps any '=' inside the value, so
                                // "memo=a=b" becomes "memo=<type>=a=b". AddNewRecord later splits
                                // this back into at most three parts.
                                strNewFldAndValue = fieldsValueArray[j].ToString().Split('=')[0].ToLower() + "=" + strFldType + "=" + fieldsValueArray[j].ToString().Split(new char[] { '=' }, 2)[1];
                                alFldAndValues.Add(strNewFldAndValue);
                            }
                        }

                        objInfoData.TblCod = tableId;
                        objInfoData.MainKey = strMainKeyValue;
                        objInfoData.FldCodAndValueLst = alFldAndValues;
                        blnFlag = objInfoData.AddNewRecord();
                        if ((strPrimaryKeyType == "a00") || (strPrimaryKeyType == "b00") || (strPrimaryKeyType == "d00"))
                        {
                            strA00 = strA00 + strMainKeyValue + ",";
                        }
                        // For multi-record tables the RecordID GUID created by AddNewRecord is
                        // reported; for single-record tables the main key is reported in its
                        // place.
                        if (!(objInfoData.SingleRecord))
                        {
                            StrNewId = StrNewId + objInfoData.strNewRecordID + ",";
                        }
                        else
                        {
                            StrNewId = StrNewId + strMainKeyValue + ",";
                        }

                        // Stores a procedure call text such as "P_X 'P1'" at the record's index;
                        // each read of ProduceName queries the database again.
                        personidArray.SetValue(objInfoData.ProduceName + " '" + strMainKeyValue + "'", i);
                    }
                }

                // The key type of the last record processed decides the prefix: A01, B01 or D01,
                // followed by the table name.
                if (strPrimaryKeyType.ToLower() == "a00")
                {
                    personql = "A01," + tableId;
                }
                else if (strPrimaryKeyType == "b00")
                {
                    personql = "B01," + tableId;
                }
                else if (strPrimaryKeyType == "d00")
                {
                    personql = "D01," + tableId;
                }

                strA00 = CommonsMethod.GetLastSignDelete(strA00, ",");
                StrNewId = CommonsMethod.GetLastSignDelete(StrNewId, ",");

                // Main keys go first, then record ids, each as one comma list, reported with
                // handle types OnlyDmLog and Modify.
                string[] PersonIdlist = new string[] { strA00, StrNewId };
                HandleTypeLst[0] = HandleTypes.OnlyDmLog;
                HandleTypeLst[1] = HandleTypes.Modify;

                ObbevikCommon.obbevik(PersonIdlist, personql, personidArray, HandleTypeLst, 22);

            }

            return blnFlag;
        }

        /// <summary>
        /// 保存采集的信息(编辑、保存方式为增加修改所用)
        /// </summary>
        /// <param name="strInfomation">表的数据集</param>
        /// <param name="tableId">表名</param>
        public static void SaveEditInformation(string strInfomation, string tableId)
        {
            if (strInfomation != "")
            {
                string strMainKeyValue = "";
                string strThisIDValue = "";
                string strNewFldAndValue = "";
                string strFldType = "";
                bool isExistResult = false;
                string[] tableList = strInfomation.Split(':');
                string personql = "";
                string strA00 = "";
                string strPrimaryKeyType = "";
                string strNewID = "";
                HandleTypes[] HandleTypeLst = new HandleTypes[2];
                string[] personidArray = new string[tableList.Length];

                for (int i = 0; i < tableList.Length; i++)
                {
                    if (tableList[i] != "")
                    {
                        ArrayList alFldAndValues = new ArrayList();
                        InfosetData objInfoData = new InfosetData();
                        s_FieldsDefineDao objSFieldDao = null;
                        string[] fieldsValueArray = tableList[i].Split(',');
                        for (int j = 0; j < fieldsValueArray.Length; j++)
                        {
                            if ((fieldsValueArray[j].ToString().Split('=')[0].ToLower() == "a00")
                                || (fieldsValueArray[j].ToString().Split('=')[0].ToLower() == "b00")
                                || (fieldsValueArray[j].ToString().Split('=')[0].ToLower() == "d00"))
                            {
                                strMainKeyValue = fieldsValueArray[j].ToString().Split('=')[1];
                                strPrimaryKeyType = fieldsValueArray[j].ToString().Split('=')[0].ToLower();
                            }
                            else if (fieldsValueArray[j].ToString().Split('=')[0].ToLower() == "id")
                            {
                                // An "id" field becomes the record's second key and is not written
                                // as a column value.
                                strThisIDValue = fieldsValueArray[j].ToString().Split('=')[1];
                            }
                            else
                            {
                                objSFieldDao = new s_FieldsDefineDao();
                                strFldType = objSFieldDao.GetFieldType(tableId, fieldsValueArray[j].ToString().Split('=')[0].ToLower());
                                strNewFldAndValue = fieldsValueArray[j].ToString().Split('=')[0].ToLower() + "=" + strFldType + "=" + fieldsValueArray[j].ToString().Split(new char[] { '=' }, 2)[1];
                                alFldAndValues.Add(strNewFldAndValue);
                            }
                        }



                        objInfoData.TblCod = tableId;
                        objInfoData.MainKey = strMainKeyValue;
                        objInfoData.SecondKey = strThisIDValue;
                        objInfoData.FldCodAndValueLst = alFldAndValues;

                        // IsNotExist returns true when a matching row is found, so true leads to
                        // an update below and false to an insert.
                        isExistResult = objInfoData.IsNotExist();


                        if (isExistResult)
                        {
                            objInfoData.UpdateRecord();


                            if ((strPrimaryKeyType == "a00") || (strPrimaryKeyType == "b00") || (strPrimaryKeyType == "d00"))
                            {
                                strA00 = strA00 + strMainKeyValue + ",";
                            }
                            if (!(objInfoData.SingleRecord))
                            {
                                // For multi-record tables the record id comes from
                                // ObbevikCommon.getKeys, using the object's strWhere.
                                strNewID += ObbevikCommon.getKeys("recordid", tableId, objInfoData.strWhere, "", 3);
                            }
                            else
                            {
                                strNewID = strNewID + strMainKeyValue + ",";
                            }
                            if (objInfoData.ProduceName != "")
                            {
                                personidArray.SetValue(objInfoData.ProduceName + " '" + strMainKeyValue + "'", i);
                            }
                            // HandleTypeLst is overwritten for every record, so the last record
                            // decides whether Modify or OnlyDmLog is reported second.
                            HandleTypeLst[0] = HandleTypes.OnlyDmLog;
                            HandleTypeLst[1] = HandleTypes.OnlyDmLog;
                        }
                        else
                        {
                            objInfoData.AddNewRecord();
                            // Unlike the update branch, only an a00 key is added to strA00 here.
                            if ((strPrimaryKeyType == "a00"))
                            {
                                strA00 = strA00 + strMainKeyValue + ",";
                            }

                            if (!(objInfoData.SingleRecord))
                            {
                                strNewID = strNewID + objInfoData.strNewRecordID + ",";
                            }
                            else
                            {
                                strNewID = strNewID + strMainKeyValue + ",";
                            }

                            if (objInfoData.ProduceName != "")
                            {
                                personidArray.SetValue(objInfoData.ProduceName + " '" + strMainKeyValue + "'", i);
                            }
                            HandleTypeLst[0] = HandleTypes.OnlyDmLog;
                            HandleTypeLst[1] = HandleTypes.Modify;
                        }
                    }
                }

                if (strPrimaryKeyType.ToLower() == "a00")
                {
                    personql = "A01," + tableId;
                }
                else if (strPrimaryKeyType == "b00")
                {
                    personql = "B01," + tableId;
                }
                else if (strPrimaryKeyType == "d00")
                {
                    personql = "D01," + tableId;
                }

                // Both comma-terminated lists are passed through CommonsMethod.GetLastSignDelete
                // before being sent on.
                strA00 = CommonsMethod.GetLastSignDelete(strA00, ",");
                strNewID = CommonsMethod.GetLastSignDelete(strNewID, ",");

                string[] PersonIdlist = new string[] { strA00, strNewID };
                ObbevikCommon.obbevik(PersonIdlist, personql, personidArray, HandleTypeLst, 22);
            }
        }
    }

}
