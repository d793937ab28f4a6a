/*
 * Loads the current values of one table for the chosen people and prepares them for the batch edit
 * grid. Execute takes each input from the request or, when the request value is empty, from
 * form.Ctx, where batchUpdateAction puts it. It gets the editable columns for the user's rights
 * and reads the data through Get_ConveneTableForPL. For A15 it reshapes the rows into one
 * Hashtable per person keyed by year. For every table it lists people without rows and turns one
 * code column into its descriptions. Everything goes into form.Ctx, and the forward name depends
 * on type and table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb;
using System.Data.SqlClient;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;
using SolraDex.Security;
using System.Security.Cryptography;
using SolraDex.ezWeb.Log;

namespace SolraDex.GBXXGL.Web.Controller
{
    internal class batchstep4:SolraDex.ezWeb.Controller.Action //编辑
    {
        #region 方法

         public override ActionForward Execute(System.Web.HttpRequest request, 
            System.Web.HttpResponse response, ActionForm form, 
            ActionMapping mapping)
         {
             string strConvene = request.Params["convene"] ?? "";
             if (strConvene == "") {
                 strConvene = form.Ctx.Get("convene") + "";
             }
             string strP_Ids = request.Params["p_id"] ?? "";
             if (strP_Ids == "")
             {
                 strP_Ids = form.Ctx.Get("p_id")+"";
             }
             string personidAndRecord = request.Params["personidAndRecord"] ?? "";
             if (personidAndRecord == "")
             {
                 personidAndRecord = form.Ctx.Get("personidAndRecord")+"";
             }
             string strType = request.Params["type"] ?? "";// 标识是字典维护批量编辑还是直接批量编辑
             if (strType == "")
             {
                 strType = form.Ctx.Get("type") +"";
             }

             //取得ID数组
             string[] strIdArr = strP_Ids.Split(new char[] { ',' });

             string strFlag = "";
             string fileName ="";

             //用于排序的ArrayList
             ArrayList arrYear = new ArrayList();
             ArrayList arrYearRow = new ArrayList();
             //Hashtable存储每一行的数据（及年份数据）
             Hashtable ht = new Hashtable();

             //获取登陆人ID
             string strLoginID =HttpContext.Current.Session["SYSTEM_ID"] +"";


             s_FieldsDefineDao BatchEditor = new s_FieldsDefineDao(); //批量编辑
             string strRight = UserRight.GetFieldsRight();//获得权限

             //判断是字典维护的批量编辑还是直接批量编辑（批量新增）
             string strIsBatchEdit="";
             // 'WH' selects the maintenance edit columns; any other type, including empty, selects
             // the batch add columns.
             if (strType == "WH")
             {
                 strIsBatchEdit = "IsBatchEdit";
             }
             else
             {
                 strIsBatchEdit = "IsBatchAdd";
             }

             //获取可批量编辑的列头信息------------权限验证用
             IList listBatch = BatchEditor.Gets_FieldsDefineCanBatchEdit(strConvene, strRight, strIsBatchEdit,strLoginID);
             //--------------------------------------------



             #region  根据不同表获取数据，生成批量编辑表格
             //条件1：人员表多记录需要“是否历史”条件
             string strFlag2 = "";
             // Quotes in the table id are doubled. Only the text 'False' sets strFlag2, so a
             // missing s_InfsetDefine row or a NULL leaves it empty.
             string strSql = "select IsSingleRecord from s_InfsetDefine where tblcod = '"+ strConvene.Replace("'", "''") +"'";
             if (DataSource.ExecuteScalar(strSql) + "" == "False")
             {
                 strFlag2 = "true";
             }

             #region 获得编号字符串
             // The items of listBatch are DataRows; their FldCod values are collected with a
             // trailing comma.
             foreach (DataRow RowNo in listBatch)
             {


                 strFlag = strFlag + RowNo["FldCod"] + ",";
             }

             #endregion

             //获取数据
             DataTable dt = BatchEditor.Get_ConveneTableForPL(strConvene, strFlag2, ref listBatch, ref strIdArr, personidAndRecord);

           

             // One less than the column count; passed to the view.
             int cols = dt.Columns.Count - 1;

             //干部任免表数据排序
             if (strConvene == "A15")
             {
                 ArrayList arrYeartemp = new ArrayList(); //用于排序的ArrayList
                 string prevRow = ""; //前一任的行

                 int Rows = 0; //用于判断最后一个添加到arrYearRow中
                 // Seeding '1' puts it in the year list. Each person's Hashtable already maps '1'
                 // to the name, so that column shows the name unless a row's BJXA1502 is itself
                 // '1'.
                 arrYeartemp.Add("1");

                 foreach (DataRow row in dt.Rows)
                 {
                     // Zero and empty years are left out.
                     if (row["BJXA1502"].ToString() != "0" && row["BJXA1502"].ToString() != "")
                     {
                         arrYeartemp.Add(row["BJXA1502"].ToString());
                     }
                 }

                 //给年份排序
                 arrYeartemp.Sort();

                 //去除重复的年份
                 for (int i = 0; i < arrYeartemp.Count; i++)
                 {
                     if (prevRow == "" || prevRow != arrYeartemp[i].ToString())
                     {
                         arrYear.Add(arrYeartemp[i].ToString());
                     }
                     prevRow = arrYeartemp[i].ToString();
                 }

                 //将数据表信息添加到Hashtable，并对行排序
                 foreach (DataRow row in dt.Rows)
                 {
                     //若编号不一样，则另增一行
                     if (row["A00"] + "" != ht["0"] + "")
                     {
                         // Each person's table is added when the next A00 begins, and the final
                         // one by the last-row check below. Example: rows P1, P1, P2 add P1's
                         // table at the third row and P2's after it.
                         if (ht.Count > 0 && Rows != 0)
                         { 
                             arrYearRow.Add(ht); 
                         }

                         //清除前一行内容
                         ht = new Hashtable();
                         ht.Add(row["A00"].ToString(), row["name"].ToString());
                         ht.Add("1", row["name"].ToString());
                         ht.Add("0", row["A00"].ToString());
                     }

                     // For each known year, a missing key gets ''. A row whose BJXA1502 equals the
                     // year writes its fourth column (ItemArray[3]), and a later row for the same
                     // person and year overwrites it.
                     for (int i = 0; i < arrYear.Count; i++)
                     {
                         //判断是否是同一年
                         if (row["BJXA1502"].ToString() != arrYear[i].ToString())
                         {
                             if (arrYear[i] != "") //若是不同年份，且年份数据是有效，则在该年份添加
                             {
                                 if (!ht.ContainsKey(arrYear[i].ToString()))
                                 {
                                     ht.Add(arrYear[i].ToString(), "");
                                 }
                             }
                         }
                         else //判断年份数据是否有效且去除与"编号"、"姓名"相同字段
                         {
                             if (row["BJXA1502"].ToString() != "0" && arrYear[i] != "")
                             {
                                 //判断以添加到Hashtable中且为单一年份，则对该字段赋值
                                 if (ht.ContainsKey(arrYear[i].ToString()))
                                 {
                                     ht[arrYear[i].ToString()] = row.ItemArray[3].ToString();
                                 }
                                 //未添加到Hashtable中且为单一年份，则向Hashtable添加相关信息且赋值
                                 else
                                 {
                                     ht.Add(arrYear[i].ToString(), row.ItemArray[3].ToString());
                                 }
                             }
                         }
                     }

                     //若Hashtable中没有该行信息，且为数据的最后一行时，则添加
                     if (!ht.ContainsKey(row["A00"].ToString()) || Rows == dt.Rows.Count - 1)
                     {
                         arrYearRow.Add(ht);
                     }

                     Rows++;
                 }


                 form.Ctx.Put("arrYearRow",arrYearRow);
                 form.Ctx.Put("Year", arrYear);
             }

            // Current year as text, for the view.
            string strNow = DateTime.Today.Year.ToString();
            ArrayList arrNoRName = new ArrayList();//存储显示数据无记录的人员姓名

            // For each chosen ID with no row in dt, the name is looked up in a01 and listed. An ID
            // absent from a01 adds an empty string.
            for (int i = 0; i < strIdArr.Length; i++)
            {
                if (strIdArr[i] != "")
                {
                    DataRow[] temp = dt.Select("a00='" + strIdArr[i].Replace("'", "''") + "'");
                    if (temp.Length == 0)
                    {
                        string name = DataSource.ExecuteScalar("select a0101 from a01 where a00='" + strIdArr[i].Replace("'", "''") + "'") + "";
                        arrNoRName.Add(name);
                    }
                   
                }
            }

            #region 代码转描述
            string strIsHaveColumn = "";//存储是否有此列
            string strGBForDM = "";//存储对应的GB

          
            //对代码型处理
            if (dt.Columns.Contains("BJXA1109"))
            {
                strIsHaveColumn = "BJXA1109";
                strGBForDM = "bj065";
            }
            // When both code columns exist, BJXA0110 is used because it is checked second; only
            // one column is translated.
            if (dt.Columns.Contains("BJXA0110"))
            {
                strIsHaveColumn = "BJXA0110";
                strGBForDM = "JB03";
            }

            if (strIsHaveColumn != "")
            {
                foreach (DataRow row in dt.Rows)
                {
                    string strValue = row[strIsHaveColumn] + "";//当前列
                    if (strValue != "")
                    {
                        //有数据
                        string[] strTempIdArr = strValue.Split(new char[] { ',' });
                        string strIDAll = "";
                        for (int i = 0; i < strTempIdArr.Length; i++)
                        {
                            strIDAll = strIDAll + "'" + strTempIdArr[i].Replace("'", "''") + "',";
                        }
                        strIDAll = strIDAll.Substring(0, strIDAll.Length - 1);


                        //查找中间表
                        string strSEL = "select * from " + strGBForDM + " where DmCod in (" + strIDAll + ")";
                        //jb03要添加主要社会关系的单位性质，根据nodeid判断单位性质
                        if (strGBForDM == "JB03")
                        {
                            // For JB03 the lookup is limited to the session's NODE_ID.
                            string strUnitID = HttpContext.Current.Session["NODE_ID"] + "";
                            strSEL = strSEL + " and nodeid='" + strUnitID + "'";
                            // -----------------------------------------
                        }

                        DataTable dtRefer = DataSource.ExecuteQuery(strSEL);
                        string strDMCPT = "";
                        if (dtRefer.Rows.Count > 0)
                        {
                            foreach (DataRow RowText in dtRefer.Rows)
                            {
                                strDMCPT = strDMCPT + RowText["DmCpt"] + ",";
                            }
                            strDMCPT = strDMCPT.Substring(0, strDMCPT.Length - 1);
                        }
                        // A value with no matching code becomes an empty string.
                        row[strIsHaveColumn] = strDMCPT;



                    }
                }
                // Marks the rewritten values as unchanged in the DataTable.
                dt.AcceptChanges();
            }
            #endregion

            form.Ctx.Put("now", strNow);
            form.Ctx.Remove("headdl");
            form.Ctx.Put("headdl", listBatch);
            // p_id here is the value read at the top, and it replaces the one batchUpdateAction
            // put.
            form.Ctx.Remove("p_id");
            form.Ctx.Put("p_id", strP_Ids);
            form.Ctx.Put("contentdt", dt);
            form.Ctx.Put("cols", cols);
            form.Ctx.Put("tableId", strConvene);
            form.Ctx.Put("tempId", strFlag2);
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("arrNoRName", arrNoRName);
             #endregion

             //判断调用时做不同处理
            #region
             if (strType == "WH")
             {
                 fileName = "success";
             }
             else
             {
                 if (strConvene == "A15")
                 {
                     fileName = "A15success";
                 }
                 else
                 {
                     fileName = "addsuccess";
                 }
             }
            #endregion

            return mapping.FindForward(fileName);

             
        }

         #endregion
    }
}
