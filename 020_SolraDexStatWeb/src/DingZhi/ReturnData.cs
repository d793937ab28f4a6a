/*
 * Exports one unit's reporting data for a catalog, optionally with every unit below it in the
 * hierarchy, as per-table XML files zipped under TemplateZIPPath. MakeZipFile escapes the ids and
 * looks up the catalog name. It then builds a SELECT per table whose unit filter is either a
 * recursive CTE or the single uid, and passes the name-to-query map to BakDB. BakDB names the
 * folder from the unit's name and the catalog name, writes each result through DB2XML, and zips
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SolraDex.BAP.Util;
using SolraDex.Stat.Data;
using System.Collections;

namespace SolraDex.Stat.Web.DingZhi
{
    public class ReturnData
    {
        #region 当前年度退回
        /// <summary>
        /// 创建数据备份的Zip文件 
        /// </summary>
        public static string MakeZipFile(string uid, string cid,string hasChild)
        {
            // Both ids have quotes doubled; cid also has ] doubled because it is spliced into
            // bracketed table names such as [Stat_RptData{cid}].
            uid = (uid ?? "").Replace("'", "''");
            cid = (cid ?? "").Replace("'", "''").Replace("]", "]]");
            /////////备份条件
            string sql = "select name from stat_rptcatalog where cid='{0}'";
            sql = string.Format(sql, cid);
            // The catalog name becomes part of the folder and zip names through BakDB's zipName
            // argument.
            string xmlName = Convert.ToString(DataSource.ExecuteScalar(sql));
            string cteStr = "";
            string uidsStr = "";
            // When hasChild is "1", a recursive CTE starts from uid and repeatedly adds units
            // whose DmParentCod is already in unit, giving uid and all its descendants. For
            // example, A with child B and grandchild C yields A, B and C. Any other hasChild value
            // limits the set to uid alone.
            if (hasChild == "1")
            {
                cteStr = @"with unit(uid) as (
		                    select uid from STAT_RPTUNITS where uid='{0}'
		                    union all
		                    select dmcod as uid from Stat_RptUnits_Hiber a 
                            inner join unit on a.dmparentcod=unit.uid
	                    ) ";
                cteStr = string.Format(cteStr, uid);
                // cteStr is placed in front of every query, so each query starts with the WITH
                // clause and filters on the unit CTE.
                uidsStr = " (select uid from unit) ";
            }
            else
            {
                uidsStr = " (select uid from STAT_RPTUNITS where uid = '{0}')";
                uidsStr = string.Format(uidsStr, uid);
            }
            

            // The unit's own row is always exported, as Stat_isReturnDataByYear.xml, whatever
            // hasChild is.
            string isReturnDataByYear = @"select * from stat_rptUnits where uid='{0}'";
            isReturnDataByYear = string.Format(isReturnDataByYear, uid);
            string Stat_RptUnits = @"{0} select * from stat_rptUnits where uid in {1}";
            Stat_RptUnits = string.Format(Stat_RptUnits, cteStr, uidsStr);
            string Stat_RptUnitRptRelate = @"{0} select * from [Stat_RptUnitRptRelate] where uid in {1} and cid='{2}'";
            Stat_RptUnitRptRelate = string.Format(Stat_RptUnitRptRelate, cteStr, uidsStr, cid);
            // The same unit set fills both {1} slots, so hierarchy rows are kept only when both
            // the unit and its parent are in the set, or the parent is the fixed code shown.
            string Stat_RptUnits_Hiber = @"{0} select * from stat_RptUnits_Hiber where dmcod in {1} and (dmparentcod in {1} or dmparentcod = '00000000-0000-0000-0000-000000000000')";
            Stat_RptUnits_Hiber = string.Format(Stat_RptUnits_Hiber, cteStr, uidsStr);
            string Stat_RptData = @"{0} select * from [Stat_RptData{1}] where uid in {2}";
            Stat_RptData = string.Format(Stat_RptData, cteStr, cid, uidsStr);
            string Stat_RptPostil = @"{0} select * from [Stat_RptPostil{1}] where uid in {2}";
            Stat_RptPostil = string.Format(Stat_RptPostil, cteStr, cid, uidsStr);
            string Stat_RptComment = @"{0} select * from [Stat_RptComment{1}] where uid in {2}";
            Stat_RptComment = string.Format(Stat_RptComment, cteStr, cid, uidsStr);
            string Stat_RptCheckState = @"{0} select * from [Stat_RptCheckState{1}] where uid in {2}";
            Stat_RptCheckState = string.Format(Stat_RptCheckState, cteStr, cid, uidsStr);
            string Stat_RptCheckInfo = @"{0} select * from [Stat_RptCheckInfo{1}] where uid in {2}";
            Stat_RptCheckInfo = string.Format(Stat_RptCheckInfo, cteStr, cid, uidsStr);
            string Stat_RptFeedbackInfo = @"{0} select * from [Stat_RptFeedbackInfo{1}] where uid in {2}";
            Stat_RptFeedbackInfo = string.Format(Stat_RptFeedbackInfo, cteStr, cid, uidsStr);

            // cid is already concatenated into the text. The query finds the per-catalog ExpData
            // table only if a user table with that name exists.
            string Stat_RptTemplatesExpDatasql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_RptTemplatesExpData" + cid + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
            Stat_RptTemplatesExpDatasql = string.Format(Stat_RptTemplatesExpDatasql, cid);



            string Stat_RptTemplatesExpData = "";
            DataTable dts = DataSource.ExecuteQuery(Stat_RptTemplatesExpDatasql);
            if (dts.Rows.Count > 0)
            {
                Stat_RptTemplatesExpData = @"{0} select * from [Stat_RptTemplatesExpData{1}] where uid in {2}";
                Stat_RptTemplatesExpData = string.Format(Stat_RptTemplatesExpData, cteStr, cid, uidsStr);
            }
            ///////////备份条件结束

            Hashtable datasqlHash = new Hashtable();
            datasqlHash["Stat_isReturnDataByYear"] = isReturnDataByYear;
            datasqlHash["Stat_RptUnits"] = Stat_RptUnits;
            datasqlHash["Stat_RptUnitRptRelate"] = Stat_RptUnitRptRelate;
            datasqlHash["Stat_RptUnits_Hiber"] = Stat_RptUnits_Hiber;
            datasqlHash["Stat_RptData" + cid] = Stat_RptData;
            datasqlHash["Stat_RptPostil" + cid] = Stat_RptPostil;
            datasqlHash["Stat_RptComment" + cid] = Stat_RptComment;
            datasqlHash["Stat_RptCheckState" + cid] = Stat_RptCheckState;
            datasqlHash["Stat_RptCheckInfo" + cid] = Stat_RptCheckInfo;
            datasqlHash["Stat_RptFeedbackInfo" + cid] = Stat_RptFeedbackInfo;

            if (Stat_RptTemplatesExpData != "")
            {
                datasqlHash["Stat_RptTemplatesExpData" + cid] = Stat_RptTemplatesExpData;
            }
            string filename = "";
            try
            {
                // BakDB receives the catalog name as zipName, plus uid so it can fetch the unit
                // name.
                filename = BakDB(datasqlHash, xmlName, uid);
            }
            catch (Exception ex)
            {
                ex.Data["MyErr"] = ex.Message;
                throw ex;
            }
            return filename;
        }

        /// <summary>
        /// 当前年度退回数据备份
        /// </summary>
        /// <param name="datasqlHash">备份所用sql语句的集合</param>
        /// <param name="zipName">备份的文件名</param>
        /// <returns>备份后的文件名</returns>
        public static string BakDB(Hashtable datasqlHash, string zipName, string uid)
        {
            // uid arrives already quote-doubled from MakeZipFile. Rows[0] throws
            // IndexOutOfRangeException when no unit has this uid.
            string sql = "Select Name from stat_RptUnits where Uid='" + uid + "'";
            string name = DataSource.ExecuteQuery(sql).Rows[0][0].ToString();
            string destFileName = "";
            
            String sourtdir = StatWebConstant.Instance.TemplateZIPPath; //文件服务器地址
            string templateZIPIISPath = StatWebConstant.Instance.TemplateZIPIISPath;//IIS服务器地址

            // Example: unit name U1 and catalog name C1 give the folder
            // <TemplateZIPPath>\U1C1数据备份\ and the zip U1C1数据备份.zip beside it.
            string XMLName = name + zipName;
            string destPath =
                        sourtdir.TrimEnd('\\', ' ') + "\\"
                        + XMLName + "数据备份\\";

            FileUtil.CreateDirectory(destPath);

            // Keys and Values of the same unmodified Hashtable enumerate in matching order, which
            // keeps each query paired with its file name.
            IEnumerator enumerator = datasqlHash.Keys.GetEnumerator();
            IEnumerator enumerator1 = datasqlHash.Values.GetEnumerator();
            //执行数据库备份  
            while (enumerator.MoveNext())
            {
                enumerator1.MoveNext();
                try
                {
                    // The first failing query stops the export, leaving earlier XML files in the
                    // folder and creating no zip.
                    DB2XML(enumerator1.Current.ToString(), destPath + enumerator.Current.ToString() + ".xml");
                }
                catch (Exception exp)
                {
                    throw exp;
                }
            }
            try
            {
                destFileName = destPath.TrimEnd('\\', ' ') + ".zip";
                // 变为服务器地址
                ZipUtil.ServerDir = sourtdir;
                ZipUtil.ZipFolder(destPath.Trim('\\', '/', ' '), destFileName.Trim('\\', '/', ' '));
                templateZIPIISPath = "\\" + (templateZIPIISPath.Trim('\\', ' ')) + "\\" + XMLName + ".zip";

            }
            catch (Exception exp1)
            {
                throw exp1;
            }
            // Returns the file-server zip path; ReturnDataByYearAction shows only its last
            // segment.
            return destFileName;
        }
        #endregion

        #region DataXML2DB
        //数据库转换到XML
        public static void DB2XML(string cSql, string cPath)
        {
            try
            {
                // WriteXml is called on the result table's DataSet with WriteSchema, so the schema
                // is stored alongside the rows.
                DataTable dt = DataSource.ExecuteQuery(cSql);
                dt.DataSet.WriteXml(cPath, System.Data.XmlWriteMode.WriteSchema);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
                
        #endregion
    }
}
