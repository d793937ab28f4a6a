/*
 * Checks the import package data held in session under dsXMLData against three XML config files.
 * InforSet lists the required sets (tables), InforItem lists the required items (columns) with an
 * IsMust flag, and InforItemLogicJH.xml lists cross-field rules. Mandatory and rule checks apply
 * only to rows whose A00 is among the selected person IDs. Failing persons are named by their
 * A0101 value from table A01. Results come back as five strings, and ImportDataActionJH treats the
 * check as failed when any of them is non-empty.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Configuration;
using SolraDex.ezWeb;

namespace SolraDex.GBDataMove.Web.ImportData.DataJH
{
    #region ImportData2007数据导入
    /// <summary>
    /// 导入数据
    /// </summary>
    public class ImportDataExecuteJH
    {
        /// <summary>
        /// 导入数据包校核
        /// </summary>
        public static string[] DataJHFunction(string forlderPath, string A01_ids_Rule, string A01_ids)
        {
            // 定义返回结果
            string[] resultArr = new string[5];
            string TableResult = string.Empty;	// 数据集合不存在
            string XXJResult = string.Empty;	// 信息集不存在
            string XXXResult = string.Empty;	// 信息项不存在
            string TableResultData = string.Empty;	// 必填项校核
            string TableJHResultData = string.Empty;	// 逻辑校核
            string ignoreJH = string.Empty;	// 忽略校核
            // 声明存储读取的数据表
            DataSet myDataSetXXJ = new DataSet();
            DataSet myDataSetXXX = new DataSet();
            DataSet myDataSetXXXJH = new DataSet();

            // 内存
            DataSet myDataSet = new DataSet();	// 数据集
            DataTable tableXXJ = new DataTable();
            DataTable tableXXX = new DataTable();
            DataTable tableA01 = new DataTable();
            DataTable tableXXXJH = new DataTable();
            // 配置文件路径
            string dirPath = Constant.AppPath + @"modules\gbxxgl\config\";
            // 存储ID
            ArrayList listIDs = new ArrayList();
            // 在前面增加需要校核的人员
            if (A01_ids_Rule.Length != 0)
            {
                // Both ID lists are joined into listIDs in order, with duplicates kept; e.g. rules
                // "3,4" and ids "4,5" give 3, 4, 4, 5. An empty list is skipped, because splitting
                // "" would give one empty ID.
                string[] Arr = A01_ids_Rule.Split(',');
                for (int i = 0; i < Arr.Length; i++)
                {
                    listIDs.Add(Arr[i]);
                }
            }
            if (A01_ids.Length != 0)
            {
                string[] Arr = A01_ids.Split(',');
                for (int i = 0; i < Arr.Length; i++)
                {
                    listIDs.Add(Arr[i]);
                }
            }
            #region // 读配置文件
            // The logic-rule file is optional. Without it, tableXXXJH stays an empty table with no
            // columns, which the Columns.Contains check below turns into no rules.
            if (File.Exists(dirPath + "InforItemLogicJH.xml"))
            {
                myDataSetXXXJH.ReadXml(dirPath + "InforItemLogicJH.xml", XmlReadMode.ReadSchema);
                tableXXXJH = myDataSetXXXJH.Tables[0];
            }


            string InforSet = "InforSet.xml";
            string InforItem = "InforItem.xml";
            // The set and item file names default to InforSet.xml and InforItem.xml and can be
            // replaced through the appSettings InforSetJH and InforItemJH. A missing file leaves
            // an empty table, so that check reports nothing.
            if (ConfigurationManager.AppSettings["InforSetJH"] != null)
                InforSet = ConfigurationManager.AppSettings["InforSetJH"];
            if (ConfigurationManager.AppSettings["InforItemJH"] != null)
                InforItem = ConfigurationManager.AppSettings["InforItemJH"];
            if (File.Exists(dirPath + InforSet))
            {
                myDataSetXXJ.ReadXml(dirPath + InforSet, XmlReadMode.ReadSchema);
            }
            if (myDataSetXXJ.Tables.Count != 0)
            {
                tableXXJ = myDataSetXXJ.Tables[0];
            }
            if (File.Exists(dirPath + InforItem))
            {
                myDataSetXXX.ReadXml(dirPath + InforItem, XmlReadMode.ReadSchema);
            }
            if (myDataSetXXX.Tables.Count != 0)
            {
                tableXXX = myDataSetXXX.Tables[0];
            }
            #endregion
            // 读取Session数据
            if (System.Web.HttpContext.Current.Session["dsXMLData"] != null)
            {
                // A01 is kept separately because every failing person is looked up there by A00 to
                // get the A0101 value used in messages.
                DataSet MyDataSet = (DataSet)System.Web.HttpContext.Current.Session["dsXMLData"];
                if (MyDataSet.Tables["A01"] != null)
                    tableA01 = MyDataSet.Tables["A01"];

                // 集合校核
                for (int j = 0; j < tableXXJ.Rows.Count; j++)
                {
                    // A set is missing when the package has no table named by its TblCod. Each
                    // missing set appends "，caption(code)", so a non-empty result always starts
                    // with the separator.
                    string tblCod = tableXXJ.Rows[j]["TblCod"].ToString();
                    string tblCpt = tableXXJ.Rows[j]["TblCpt"].ToString();
                    if (MyDataSet.Tables[tblCod] == null)
                    {
                        XXJResult = XXJResult + "，" + tblCpt + "(" + tblCod + ")";
                    }
                }

                // 信息项校核
                Guid nullid = Guid.Empty;
                // Text equal to Guid.Empty counts the same as an empty value in the emptiness
                // tests below.
                string emptyGuidText = nullid.ToString();
                for (int index = 0; index < tableXXX.Rows.Count; index++)
                {
                    // If the package lacks the item's table, thistable stays an empty table, so
                    // each of that table's items is reported as missing.
                    DataTable thistable = new DataTable();
                    string tablecode = tableXXX.Rows[index]["TblCod"].ToString();
                    string tablecaption = tableXXX.Rows[index]["TblCpt"].ToString();
                    if (MyDataSet.Tables[tablecode] != null)
                    {
                        thistable = MyDataSet.Tables[tablecode];
                    }
                    string fldcode = tableXXX.Rows[index]["FldCod"].ToString();
                    // An item is missing when its FldCod is not a column of the table. Only items
                    // that exist go on to the mandatory and rule checks.
                    if (thistable.Columns.IndexOf(fldcode) < 0)
                    {
                        XXXResult = XXXResult + "，" + tablecaption + "(" + tablecode + ")——" + tableXXX.Rows[index]["FldCpt"].ToString() + "(" + fldcode + ")";
                    }
                    else
                    {
                        // Mandatory check: for each row whose A00 is a selected ID and whose field
                        // is empty, the person's A0101 is added to a list separated by 、.
                        if (tableXXX.Rows[index]["IsMust"].ToString() == "1")
                        {
                            string mustFieldResult = tablecaption + "(" + tablecode + ")——" + tableXXX.Rows[index]["FldCpt"].ToString() + "(" + tableXXX.Rows[index]["FldCod"].ToString() + ")：";
                            string mustFieldResultUse = "";
                            for (int i = 0; i < thistable.Rows.Count; i++)
                            {
                                for (int k = 0; k < listIDs.Count; k++)
                                {
                                    // Rows are matched only when the table has an A00 column. A
                                    // table without one never fails the mandatory check.
                                    if (thistable.Columns.Contains("A00"))
                                    {
                                        if (thistable.Rows[i]["A00"].ToString() == listIDs[k].ToString())
                                        {
                                            if (thistable.Rows[i][fldcode].ToString() == "" || thistable.Rows[i][fldcode].ToString() == emptyGuidText)
                                            {
                                                DataRow[] tablerow = tableA01.Select("A00='" + thistable.Rows[i]["A00"].ToString() + "'");
                                                for (int q = 0; q < tablerow.Length; q++)
                                                {
                                                    // IndexOf on the joined list stops a name from being
                                                    // added twice.
                                                    if (mustFieldResultUse.IndexOf(tablerow[0]["A0101"].ToString()) < 0)
                                                        mustFieldResultUse = mustFieldResultUse == "" ? tablerow[0]["A0101"].ToString() : mustFieldResultUse + "、" + tablerow[0]["A0101"].ToString();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (mustFieldResultUse != "")
                            {
                                mustFieldResult += mustFieldResultUse;
                                // Each failing item adds "</br>caption(code)——item(field)：names",
                                // unless the same text is already there.
                                if (TableResultData.IndexOf(mustFieldResult) < 0)
                                    TableResultData = TableResultData + "</br>" + mustFieldResult;
                            }
                        }
                        DataRow[] JHDataRow;
                        // Rules are matched by the current item's FldCod. A rules table without
                        // that column gives no rules.
                        JHDataRow = tableXXXJH.Columns.Contains("FldCod") ? tableXXXJH.Select("FldCod='" + fldcode + "'") : new DataRow[0];
                        for (int q = 0; q < JHDataRow.Length; q++) //数据逻辑
                        {
                            string FldCodJHtableCode = JHDataRow[q]["TblCod"].ToString();
                            string FldCodJHtableCaption = JHDataRow[q]["TblCpt"].ToString();
                            string FldCodJHResult = FldCodJHtableCaption + "(" + FldCodJHtableCode + ")——" + JHDataRow[q]["AlertMessage"].ToString() + "：";
                            string FldCodJHResultUse = "";
                            switch (JHDataRow[q]["JHType"].ToString())
                            {
                                // NotNullSameTime flags a person when both the rule's FldCodJH
                                // field and the current field are empty.
                                case "NotNullSameTime":
                                    string FldCodJHA = JHDataRow[q]["FldCodJH"].ToString();
                                    for (int i = 0; i < thistable.Rows.Count; i++)
                                    {
                                        for (int k = 0; k < listIDs.Count; k++)
                                        {
                                            if (thistable.Rows[i]["A00"].ToString() == listIDs[k].ToString())
                                            {
                                                bool jhFieldEmpty = false;
                                                bool fieldEmpty = false;
                                                if (thistable.Rows[i][FldCodJHA].ToString() == "" || thistable.Rows[i][FldCodJHA].ToString() == emptyGuidText)
                                                    jhFieldEmpty = true;
                                                if (thistable.Rows[i][fldcode].ToString() == "" || thistable.Rows[i][fldcode].ToString() == emptyGuidText)
                                                    fieldEmpty = true;
                                                if (jhFieldEmpty && fieldEmpty)
                                                {
                                                    DataRow[] tablerow = tableA01.Select("A00='" + thistable.Rows[i]["A00"].ToString() + "'");
                                                    for (int p = 0; p < tablerow.Length; p++)
                                                    {
                                                        if (FldCodJHResultUse.IndexOf(tablerow[0]["A0101"].ToString()) < 0)
                                                            FldCodJHResultUse = (FldCodJHResultUse == "" ? tablerow[0]["A0101"].ToString() : FldCodJHResultUse + "、" + tablerow[0]["A0101"].ToString());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // OneDataOtherMust flags a person whose FldCod field is empty
                                // while the FldCodJH value appears in the allowed list
                                // FldCodMustValue. When FldCodJH2 is set, the FldCodJH2 value must
                                // also appear in FldCodMustValue2.
                                case "OneDataOtherMust":
                                    string FldCodJHfldCod = JHDataRow[q]["FldCod"].ToString();
                                    string FldCodJHA2 = JHDataRow[q]["FldCodJH"].ToString();
                                    string FldCodMustValue = JHDataRow[q]["FldCodMustValue"].ToString();
                                    string FldCodJHA3 = JHDataRow[q]["FldCodJH2"].ToString();
                                    string FldCodMustValue2 = JHDataRow[q]["FldCodMustValue2"].ToString();
                                    for (int i = 0; i < thistable.Rows.Count; i++)
                                    {
                                        for (int k = 0; k < listIDs.Count; k++)
                                        {
                                            if (thistable.Rows[i]["A00"].ToString() == listIDs[k].ToString())
                                            {
                                                string thisfldCodJH2 = string.Empty;
                                                // A missing FldCodJH column is caught, which leaves
                                                // the value empty, so this rule never flags the row.
                                                try { thisfldCodJH2 = thistable.Rows[i][FldCodJHA2].ToString(); }
                                                catch { }
                                                // Values and lists are compared with a trailing
                                                // comma added. With FldCodMustValue "1,2" and a
                                                // value "2", the list becomes "1,2," and "2," is
                                                // found, so an empty FldCod field is flagged.
                                                thisfldCodJH2 = thisfldCodJH2 == "" ? thisfldCodJH2 : thisfldCodJH2 + ",";
                                                FldCodMustValue += FldCodMustValue == "" ? "" : ",";
                                                FldCodMustValue2 += (FldCodJHA3 != "" && FldCodMustValue2 != "" ? "," : "");
                                                if (FldCodJHA3 == "")
                                                {
                                                    if (thistable.Rows[i][FldCodJHfldCod].ToString() == "" && thisfldCodJH2 != "" && FldCodMustValue != "" && FldCodMustValue.IndexOf(thisfldCodJH2) >= 0)
                                                    {
                                                        DataRow[] tablerow = tableA01.Select("A00='" + thistable.Rows[i]["A00"].ToString() + "'");
                                                        for (int p = 0; p < tablerow.Length; p++)
                                                        {
                                                            if (FldCodJHResultUse.IndexOf(tablerow[0]["A0101"].ToString()) < 0)
                                                                FldCodJHResultUse = FldCodJHResultUse == "" ? tablerow[0]["A0101"].ToString() : FldCodJHResultUse + "、" + tablerow[0]["A0101"].ToString();
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    string thisfldCodJH3 = thistable.Rows[i][FldCodJHA3].ToString();
                                                    thisfldCodJH3 = thisfldCodJH3 == "" ? thisfldCodJH3 : thisfldCodJH3 + ",";
                                                    if (thistable.Rows[i][FldCodJHfldCod].ToString() == "" && thisfldCodJH2 != "" && FldCodMustValue != "" && FldCodMustValue.IndexOf(thisfldCodJH2) >= 0 && thisfldCodJH3 != "" && FldCodMustValue2 != "" && FldCodMustValue2.IndexOf(thisfldCodJH3) >= 0)
                                                    {
                                                        DataRow[] tablerow = tableA01.Select("A00='" + thistable.Rows[i]["A00"].ToString() + "'");
                                                        for (int p = 0; p < tablerow.Length; p++)
                                                        {
                                                            if (FldCodJHResultUse.IndexOf(tablerow[0]["A0101"].ToString()) < 0)
                                                                FldCodJHResultUse = FldCodJHResultUse == "" ? tablerow[0]["A0101"].ToString() : FldCodJHResultUse + "、" + tablerow[0]["A0101"].ToString();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // OneNotNullOtherMust flags a person whose FldCodJH field has a
                                // value while the rule's FldCod field is empty.
                                case "OneNotNullOtherMust":
                                    string FldCodJHfldCod2 = JHDataRow[q]["FldCod"].ToString();
                                    string FldCodJHA5 = JHDataRow[q]["FldCodJH"].ToString();
                                    for (int i = 0; i < thistable.Rows.Count; i++)
                                    {
                                        for (int k = 0; k < listIDs.Count; k++)
                                        {
                                            if (thistable.Rows[i]["A00"].ToString() == listIDs[k].ToString())
                                            {
                                                string fldCodJH2 = thistable.Rows[i][FldCodJHA5].ToString();
                                                // string.Concat gives empty text for a null value.
                                                string thisfldCod = string.Concat(thistable.Rows[i][FldCodJHfldCod2]);
                                                if (fldCodJH2 != "" && (thisfldCod == "" || thisfldCod == emptyGuidText))
                                                {
                                                    DataRow[] tablerow = tableA01.Select("A00='" + thistable.Rows[i]["A00"].ToString() + "'");
                                                    for (int p = 0; p < tablerow.Length; p++)
                                                    {
                                                        if (FldCodJHResultUse.IndexOf(tablerow[0]["A0101"].ToString()) < 0)
                                                            FldCodJHResultUse = FldCodJHResultUse == "" ? tablerow[0]["A0101"].ToString() : FldCodJHResultUse + "、" + tablerow[0]["A0101"].ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                            // Each rule that found persons adds
                            // "</br>caption(code)——AlertMessage：names", skipping exact duplicates.
                            if (FldCodJHResultUse != "")
                            {
                                FldCodJHResult += FldCodJHResultUse;
                                if (TableJHResultData.IndexOf(FldCodJHResult) < 0)
                                    TableJHResultData = TableJHResultData + "</br>" + FldCodJHResult;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without session data no check runs. Only slot 0 is set, and that alone makes the
                // caller treat the check as failed.
                TableResult = "dsXMLData";
            }
            // ImportDataActionJH relies on this fixed slot order.
            resultArr[0] = TableResult;
            resultArr[1] = XXJResult;
            resultArr[2] = XXXResult;
            resultArr[3] = TableResultData;
            resultArr[4] = TableJHResultData;
            return resultArr;
        }
    }
    #endregion
}
