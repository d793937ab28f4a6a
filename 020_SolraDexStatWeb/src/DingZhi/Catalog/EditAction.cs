/*
 * Handles catalog (year) maintenance selected by the "type" parameter. "add" saves a new catalog,
 * creates its data table and generates its node periods. Any other type except "delete" updates
 * the catalog and its periods. "delete" first checks every listed Cid's data table for unit rows
 * and, when none are found, removes each catalog's dependent records in order. Outcomes are
 * reported as text in form.Ctx "result", which stays "success" unless a step sets a message, and
 * the action always forwards to "success".
 */
using System;
using System.Data;
using System.Web;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Web.Util;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.DingZhi.Catalog
{
    class EditAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string result = "success";

            // type is lower-cased, so "ADD" or "Delete" match the same branches.
            string type = WebUtil.GetWebPara(request, form, "type").ToLower();
            if (type == "")
            {
                result = "缺少type参数的值";
            }
            else
            {
                //优先取传递过来的参数的值，如果没有从工作环境进行获取
                string system_id = WebUtil.GetWebPara(request, form, "SystemId");
                // A SystemId parameter wins; only an empty one falls back to the SysUtil value.
                if (system_id == "")
                {
                    system_id = new SysUtil().SystemID;
                }              
                // Convert.ToInt32 runs outside any try block, so a non-numeric system id throws
                // out of Execute; zero is turned into a message instead.
                if (IsSystemidValid(Convert.ToInt32(system_id)))
                {
                   
                    if (type != "delete")
                    {
                        string name = WebUtil.GetWebPara(request, form, "Name");
                        string description = WebUtil.GetWebPara(request, form, "Description");
                        string rptStyle = WebUtil.GetWebPara(request, form, "RptStyle");
                        string startTime = WebUtil.GetWebPara(request, form, "StartTime");
                        string endTime = WebUtil.GetWebPara(request, form, "EndTime");
                        string orderId = WebUtil.GetWebPara(request, form, "OrderId");
                        Stat_RptCatalog sRC = new Stat_RptCatalog();
                        sRC.Description = description;
                        // The date and OrderId conversions also run before the try blocks, so an
                        // unparsable value throws rather than setting result.
                        sRC.EndTime = Convert.ToDateTime(endTime);
                        sRC.StartTime = Convert.ToDateTime(startTime);
                        sRC.RptStyle = rptStyle;
                        sRC.Name = name;
                        sRC.OrderId = Convert.ToInt32(orderId);
                        sRC.SystemId = Convert.ToInt32(system_id);
                        sRC.IsChecked = "";
                        Stat_RptCatalogDAO sRCDao = new Stat_RptCatalogDAO();
                        if (type == "add")
                        {
                            // IsRename looks at every catalog regardless of system, so a name
                            // already used in another system still blocks the add.
                            if (IsRename(name))
                            {
                                result = "该年度名称已经存在,请修改名称后再次保存";
                            }
                            else
                            {
                                try
                                {
                                    // The Guid is generated here so the same Cid is available to
                                    // Save, the table procedure and EditPeriods.
                                    string cid = Guid.NewGuid().ToString();
                                    sRC.Cid = new Guid(cid);
                                    sRCDao.Save(sRC);
                                    //需要根据自定义年度来建立对应的统计数据存放表
                                    string sql = "execute Stat_Create_RptUserDataTbl_CID '{0}'";
                                    sql = string.Format(sql, sRC.Cid);
                                    // The steps run in order: save, create table, build periods.
                                    // If a later step fails, the earlier ones stay done and only
                                    // the exception message is reported.
                                    DataSource.ExecuteNonQuery(sql);

                                    EditPeriods(sRC,type);
                                }
                                catch (Exception ex)
                                {
                                    result = "执行保存时出现异常," + ex.Message;
                                }                                    
                            }
                        }
                        else
                        {
                            try
                            {
                                string cid = WebUtil.GetWebPara(request, form, "Cid");
                                // A Cid that is not a valid Guid throws FormatException inside the
                                // try and becomes the edit error message.
                                sRC.Cid = new Guid(cid);
                                sRCDao.Update(sRC, cid);
                                EditPeriods(sRC, type);
                               
                            }
                            catch (Exception ex)
                            {
                                result="执行编辑时出现异常"+ex.Message;
                            }
                        }
                      
                    }
                    else//进行Delete操作
                    {
                        try
                        {
                            string catalogIDs = WebUtil.GetWebPara(request, form, "catalogIDs");
                            // Split does not trim, so spaces around commas remain part of each Cid
                            // and reach the SQL as-is.
                            string[] cidArray = catalogIDs.Split(',');

                            //首先要去除在本年度下是否存在已经录入数据的那些单位
                            string cidErr = GetExistUnitByCid(cidArray);
                            if (cidErr != "")
                            { result = cidErr; }
                            else
                            {                              
                                // Catalogs are deleted one at a time; if one fails, those already
                                // processed stay deleted.
                                foreach (string cid in cidArray)
                                {
                                    try
                                    {
                                        DeleteCatalogInfo(cid, system_id);
                                    }
                                    catch (Exception err1)
                                    {
                                        // The catalog's display name is attached to the exception,
                                        // so the outer catch can report which catalog failed.
                                        err1.Data["err"] = string.Format("删除年度({0})时出错", SysUtil.GetCidName(cid));
                                        throw (err1);
                                    }
                                }
                            }
                           
                        }
                        catch (Exception ex)
                        {                         
                            // A tagged exception yields its message from Data["err"]; any other
                            // exception falls through to ex.Message.
                            result = ex.Data["err"] + "";
                            
                            if (result == "")
                            {
                                result = ex.Message;
                            }
                        }                     
                    }
                    //end if type!=delete
                }
                else
                {
                    result = "传递的参数系统号值为零或为空";
                }
            }                     
            form.Ctx.Put("result", result);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns an empty string when no Cid has entered data, or one concatenated message per
        /// offending Cid. For each Cid, it queries that catalog's data table for rows whose Uid
        /// belongs to a unit linked to one of the catalog's periods.
        /// </summary>
        private string GetExistUnitByCid(string[] cidArray)
        {
            string result = "";
            string sql = string.Empty;
            foreach (string cid in cidArray)
            {

                string statTableName = "[Stat_RptData{0}]";
                // Doubling "]" keeps the Cid inside the bracketed identifier; for Cid abc, the
                // table name is [Stat_RptDataabc].
                statTableName = string.Format(statTableName, cid.Replace("]", "]]"));

                sql = @"Select * From {0} where Uid in 
(Select Uid From Stat_RptUnits_Periods_R where Pid in (Select Pid From Stat_RptPeriodsCatalog_R where Cid = '{1}'))";
                sql = string.Format(sql, statTableName, cid.Replace("'", "''"));
                DataTable dtUnit = DataSource.ExecuteQuery(sql);
                if (dtUnit.Rows.Count > 0)
                {
                    string cidName = SysUtil.GetCidName(cid);
                    result += string.Format("年度{0}下存在单位且已经开始录改，请清除数据后再执行删除统计年度/r/n",cidName);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes everything hanging off one catalog, in dependency order. Statements that find
        /// their targets through Stat_RptTemplates or the period and group link tables run before
        /// the rows they navigate through are deleted.
        /// </summary>
        private void DeleteCatalogInfo(string cid, string SystemID)
        {
            string sql = string.Empty;
            // Quotes are doubled once here, and every later statement formats this escaped cid
            // directly.
            cid = cid.Replace("'", "''");
            #region 清除单位中的统计数据
                    //指定年度中的单位                           
                    sql = @" Delete  from Stat_RptUnits where Uid in 
(  Select Uid from Stat_RptUnits_Periods_R where Pid in 
(  Select Pid from Stat_RptPeriodsCatalog_R where Cid ='{0}'))";
                    sql = string.Format(sql, cid);
                    DataSource.ExecuteNonQuery(sql);
                    #endregion
            //清除逻辑关系代码
            sql ="select Tid from stat_rpttemplates where gid in (select gid from stat_rptgroupscatalog_r where cid = '{0}')";
            sql = string.Format(sql, cid);
            DataTable dtTid = DataSource.ExecuteQuery(sql);
            if(dtTid.Rows.Count>0)
            {
                foreach (DataRow dr in dtTid.Rows)
                {
                    string tid = dr["tid"].ToString();
                    // The existence check lets templates that have no generated Stat_AutoData
                    // procedure pass without error; the procedure name is built from the template
                    // id.
                    string spn = @"if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[Stat_AutoData{0}]') and OBJECTPROPERTY(id, N'IsProcedure') = 1) drop procedure [dbo].[Stat_AutoData{0}]";
                    spn = string.Format(spn, tid);
                    DataSource.ExecuteNonQuery(spn);
                }
            }
            #region 清除计算结点，结点，公式组，公式
            //首先计算节点
            sql = @"Delete from stat_RptNodeState where Systemid = '{0}' and Pid in
(Select Pid From Stat_RptPeriodsCatalog_R where Cid = '{1}')";
            // Node states are limited to the given system as well as to the catalog's periods.
            sql = string.Format(sql, SystemID, cid);
            DataSource.ExecuteNonQuery(sql);
            sql = @"Delete From Stat_RptCellSql where Tid in 
(Select Tid From Stat_RptTemplates where Gid in 
(Select Gid From Stat_RptGroupsCatalog_R Where Cid ='{0}'))";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            sql = @"Delete From Stat_RptComputeRCDfn where Tid in 
(Select Tid From Stat_RptTemplates where Gid in 
(Select Gid From Stat_RptGroupsCatalog_R Where Cid ='{0}'))";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            // Export files are found through Stat_RptTemplatesExpDfn.stylefile, so they must be
            // deleted before that table's rows in the next statement.
            sql = @"Delete From Stat_RptTemplatesExp_Files where fileid in 
(SELECT stylefile FROM dbo.Stat_RptTemplatesExpDfn where Tid in 
(Select Tid From Stat_RptTemplates where Gid in 
(Select Gid From Stat_RptGroupsCatalog_R Where Cid ='{0}')))";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            sql = @"Delete From Stat_RptTemplatesExpDfn where Tid in 
(Select Tid From Stat_RptTemplates where Gid in 
(Select Gid From Stat_RptGroupsCatalog_R Where Cid ='{0}'))";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            //计算公式表
            sql = "delete from stat_rpttemplates where gid in (select gid from stat_rptgroupscatalog_r where cid = '{0}')";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            //计算公式组表
            sql = "delete from stat_rptgroups where gid in (select gid from stat_rptgroupscatalog_r where cid = '{0}')";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            #endregion
            //删除每年建立的对应的统计数据存放表
            sql = "execute Stat_Delete_RptUserDataTbl_CID '{0}'";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            //由于Stat_RptPeriodsCatalog_R表上的主键是ＰＩＤ，因此需要先删掉该对象的
            //外键引用
            #region 删除自定义年度对应的结点
            sql = @" Delete  from Stat_RptNodePeriods where Pid in 
( Select Pid from Stat_RptPeriodsCatalog_R where Cid ='{0}')";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            sql = @" Delete  from Stat_CheckCalogInit where Cid  = '{0}'";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            // The catalog row itself is deleted last.
            sql = @" Delete  from Stat_RptCatalog where Cid  = '{0}'";
            sql = string.Format(sql, cid);
            DataSource.ExecuteNonQuery(sql);
            #endregion
        
        }
            

        /// <summary>
        /// 判断名称
        /// </summary>
        private bool IsRename(string name)
        {
            // Returns true when any catalog already has this exact name; a null name is checked as
            // an empty string.
            bool result = false;

            string sql = @"Select Cid From Stat_RptCatalog Where Name = '{0}'";
            sql = string.Format(sql, (name ?? "").Replace("'", "''"));
            DataTable dtCid = DataSource.ExecuteQuery(sql);
            if (dtCid.Rows.Count > 0)
            {
                result = true;
            }

            return result;
        }
        
        /// <summary>
        /// 　检测系统号是否合法
        /// </summary>
        /// <param name="systemID">系统ID</param>
        private bool IsSystemidValid(int systemID)
        {
            // Only zero is rejected; negative ids are accepted.
            bool result = true;
            if (systemID == 0)
            {
                result = false;
            }
            return result;
        }

        #region 处理自定义年度对应期时间的操作
        /// <summary>
        /// Builds or updates the node periods for one catalog. The node table is chosen by system
        /// name, compared case-insensitively: "GB", "DY" and "ZALDETOR" each map to their own
        /// table, and any other name uses Z_NodeTree.
        /// </summary>
        private void EditPeriods(Stat_RptCatalog sRC, string type)
        {
            string sql = string.Empty;
            string nodeTableName = "Z_NodeTree";
            string SystemID = sRC.SystemId.ToString();
            string sysName = new SysUtil().SysName;
            if (sysName.ToUpper() == "GB")
            {
                nodeTableName = "Z_Node_ZENVEREXStat_R";
            }
            else if (sysName.ToUpper() == "DY")
            {
                nodeTableName = "Z_Node_PartyStat_R";
            }
            else if (sysName.ToUpper() == "ZALDETOR")
            {
                nodeTableName = "Z_Node_ZaldetorStat_R";
            }


            if (type == "add")
            {
                //使用下面的sql语句来建立以nodeid和名称作为唯一键的两个表
                sql = @"Insert into Stat_RptNodePeriods (Pid,Systemid,Nodeid,Description,OrderID)
                        Select Newid(),C.systemid,N.nodeid,C.name,C.orderID From Stat_RptCatalog C,{0} N where Cid='{1}'";
                sql = string.Format(sql, nodeTableName, sRC.Cid);
                DataSource.ExecuteNonQuery(sql);

                // Periods are linked by matching description to catalog name within the same
                // system id. For example, catalog "X" in system 5 links every period described "X"
                // with Systemid 5.
                sql = @"Insert into Stat_RptPeriodsCatalog_R(pid,cid,ciddesc,starttime,endtime)
                        Select P.pid,C.cid,C.name,C.starttime,C.endtime From Stat_RptNodePeriods p 
                        inner join stat_rptcatalog c on P.description=C.name and P.systemid=C.systemid where c.cid='{0}'";
                sql = string.Format(sql, sRC.Cid);
                DataSource.ExecuteNonQuery(sql);
            }
            else
            {
                // Only periods already linked to this Cid are renamed and reordered, and no new
                // nodes are added on edit.
                sql = @"Update Stat_RptNodePeriods set description='{0}',orderid='{1}' where Pid in 
                        (Select Pid from Stat_RptPeriodsCatalog_R where Cid ='{2}')";
                sql = string.Format(sql, (sRC.Name ?? "").Replace("'", "''"), sRC.OrderId, sRC.Cid);
                DataSource.ExecuteNonQuery(sql);

                sql = @"Update Stat_RptPeriodsCatalog_R set ciddesc = '{0}' ,starttime='{1}',endtime='{2}' where 
                        Cid = '{3}'";
                // The dates are formatted into the SQL text by DateTime.ToString under the current
                // culture.
                sql = string.Format(sql, (sRC.Name ?? "").Replace("'", "''"), sRC.StartTime, sRC.EndTime, sRC.Cid);
                DataSource.ExecuteNonQuery(sql);
            }  
        }
        #endregion

    }
}
