/*
 * Turns lists of unit and person IDs into an Excel file. It reads a data-binding XML template and
 * fills its id_person and id_unit values with quoted ID lists through Velocity. Each query named
 * in the result runs into its own table in one DataSet, and DataSetToExcel writes that DataSet to
 * the output path.
 */
using System;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Collections;
using System.Data;
using SolraDex.Report.Data;
using SolraDex.Report.Web.Controller.WordReport;
using BindData = SolraDex.Report.Web.Controller.WordReport.BindData;
using NVelocity.Context;

namespace SolraDex.Report.Web.Controller
{
    public class ExportToExcel
    {
        /// <summary>
        /// Always uses source type 1, the only type ConstructDataSet handles, then writes the
        /// filled DataSet to strPathOutput.
        /// </summary>
        public void ExportToExcelById(string strIds_unit, string strIds_person, string strPathOutput)
        {
            DataSet ds = new DataSet();          
            int nDataSourceType = 1;//数据源类型
            ConstructDataSet(nDataSourceType, ds, strIds_unit, strIds_person);
            // 由dataset生成Excel文件
            DataSetToExcel dataSetToExcel = new DataSetToExcel();
            dataSetToExcel.ImportDataSet(ds, strPathOutput);
        }


        public void ConstructDataSet(
          int DataSourceType,
          DataSet ds,
          string strIds_unit,
          string strIds_person
          )
        {
            // Any type other than 1 leaves ds empty.
            switch (DataSourceType)
            {
                case 1:
                    // Type 1 reads the GWYSJDC.xls binding file from the template folder; the file
                    // name is followed by the binding extension.
                    string strMD_GWY_SJDC = ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MD_Path + "GWYSJDC.xls" + ReportConstant.DataBindExt;
                    ConstructDataSetFromXml(ds, strIds_unit, strIds_person, strMD_GWY_SJDC);
                    break;
            }
        }


        /// <summary>
        /// 按照数据绑定的xml文件里的配置，生成数据集
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="strIds_unit"></param>
        /// <param name="strIds_person"></param>
        /// <param name="strPath">数据绑定的xml文件路径</param>
        public void ConstructDataSetFromXml(DataSet ds, string strIds_unit, string strIds_person, string strPath)
        {
            string strDataBind;
            string strLocalSQL;

            strDataBind = FileUtil.GetFile(strPath);

            string strUnitIDs = FormatTheIds(strIds_unit);
            string strPersonIDs = FormatTheIds(strIds_person);

            NVelocity.VelocityContext vContext = new NVelocity.VelocityContext();
            vContext.Put("id_person", strPersonIDs);
            vContext.Put("id_unit", strUnitIDs);
            // The IDs are substituted before the binding is parsed, so its SQL already holds the
            // quoted lists when it runs.
            strDataBind = ezWeb.Template.VelocityHelper.EvaluateString(vContext, strDataBind);

            BindData bindData = new BindData();

            string[] bookName = bindData.LoadFromString(strDataBind, 1);//第一个是Excel名称

            Hashtable strdata = bindData.DataSource;

            string name = "";

            string strSQL = "";
            // Starts at 1 because entry 0 is the workbook name. Each later name must be a key in
            // DataSource, or ToString on the missing value throws.
            for (int i = 1; i <= bookName.Length - 1; i++)
            {
                name = bookName[i];
                strSQL = strdata[name].ToString();

                #region 加载SQL语句准备执行
                strLocalSQL = strSQL;

                #endregion

                #region 执行SQL语句

                DataTable dataTable = new DataTable();
                dataTable = DataSource.ExecuteQuery(strLocalSQL);
                #endregion

                // Each table is named after its binding entry, and a copy of it is added to ds.
                dataTable.TableName = name;
                ds.Tables.Add(dataTable.Copy());

            }


        }


        /// <summary>
        /// 格式化str的ids，用于SQL语句的In字句
        /// </summary>
        /// <param name="strIds"></param>
        /// <returns></returns>
        public string FormatTheIds(string strIds)
        {
            // Builds the body of an IN list: "a,b'c" becomes "'a','b''c'". An empty input returns
            // newid(), so the list is never empty. A trailing comma adds an extra ''.
            string strRet = "";
            if ("" == strIds)
            {
                strRet = "newid()";
            }
            else
            {
                string[] strRights = strIds.Split(',');
                for (int i = 0; i <= strRights.Length - 1; i++)
                {
                    strRet = strRet + "'" + strRights[i].Replace("'", "''") + "'";
                    if (strRights.Length - 1 == i)
                    {
                        break;
                    }
                    strRet += ",";
                }
            }
            return strRet;
        }
    }
}
