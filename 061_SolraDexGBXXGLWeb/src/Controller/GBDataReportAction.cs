/*
 * Handles a data-report request by queuing report messages for personnel tables (groups A and E),
 * unit tables (group B) and code tables. Execute checks the request in order. Selected person IDs
 * go to DataReportPerson; otherwise selected unit IDs go to DataReportDW; only when both are empty
 * does a full report run over the session node, or over that node plus all its descendants found
 * by GetSubNode. For the full report, a GetKey instance per table gathers qualifying keys in
 * comma-joined batches of at most 20, and each batch is passed to
 * ObbevikCommon.DataReportDoObbevik. Each phase catches its own exception, so a failure in one
 * phase is logged and added to the error text while the later phases still run.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.GBXXGL.Data;
using System.Configuration;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Every path through Execute forwards to "success". Outcomes reach the page only through
    /// form.Ctx, under the keys "result" and "error".
    /// </summary>
    public class GBDataReportAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // stra00s and strb00s hold comma-separated IDs. A non-empty stra00s wins over strb00s,
            // and the full report runs only when both have zero length.
            string strSelectedA00s = WebCommon.GetContextValue(form, request, "stra00s");
            string strSelectedB00s = WebCommon.GetContextValue(form, request, "strb00s");
            string nodetag = WebCommon.GetContextValue(form, request, "nodetag");
            string systemid = WebCommon.GetContextValue(form, request, "systemid");
            // string.Concat turns a missing session value into an empty string instead of null.
            string nodeid = string.Concat(HttpContext.Current.Session["NODE_ID"]);
            string flaglog = WebCommon.GetContextValue(form, request, "flaglog");//日志标记

            //日志信息
            WriteLog logwrite = new WriteLog();
            // Only the exact value "true" switches to a file-backed writer under MessageLog\GB\ of
            // the application path; any other value keeps the parameterless WriteLog.
            if (flaglog == "true")
            {
                logwrite = new WriteLog(HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\GB\\", "数据上报日志.txt");
            }

            //上报部分人员
            if (strSelectedA00s.Length > 0)
            {
                // The partial person report returns at once, so a request with both lists filled
                // never reports units or runs the full report.
                if (DataReportPerson(strSelectedA00s))
                {
                    logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 成功上报人员：" + strSelectedA00s);
                    form.Ctx.Put("result", "成功上报人员：" + strSelectedA00s);
                }
                else
                {
                    logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 上报人员失败：" + strSelectedA00s);
                    form.Ctx.Put("error", "上报人员失败：" + strSelectedA00s);
                }
                logwrite.WriteLoge("------------------------------------------------------");
                return mapping.FindForward("success");        
            }

            //上报部分单位
            if (strSelectedB00s.Length > 0)
            {
                // Reached only when stra00s is empty; like the person branch, it returns before
                // the full report.
                if (DataReportDW(strSelectedB00s))
                {
                    logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 成功上报单位："+ strSelectedB00s);
                    form.Ctx.Put("result", "成功上报单位：" + strSelectedB00s);
                }
                else
                {
                    logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 上报单位失败：" + strSelectedB00s);
                    form.Ctx.Put("error", "上报单位失败：" + strSelectedB00s);
                }
                logwrite.WriteLoge("------------------------------------------------------");
                return mapping.FindForward("success");
            }

            //以下是全部数据上报
            string strnodeid = nodeid;
            bool isonlynode = false;
            //递归查找下级节点nodeid
            if (nodetag != "1")
            {
                nodeid = GetSubNode(nodeid);
                isonlynode = true;
            }

            // s_reportpersons_number is filled from the a01 row count and
            // s_reportpersons_todonenum from the b01 row count. s_reportpersons_havedonenum stays
            // 0, and both counts appear in the final result message.
            int s_reportpersons_number = 0;
            int s_reportpersons_havedonenum = 0;
            int s_reportpersons_todonenum = 0;
            DateTime s_reportpersons_date = System.DateTime.Now;
            string s_reportpersons_type = GetReportPersonsType();
            int s_reportpersons_systemid = 1011;
            Guid systemguid = new Guid(strnodeid);

            string strA00s = "";
            string strB00s = "";
            string strJBCod = "";
            string sttblname = "";
            // Doubling single quotes lets systemid sit inside the quoted SQL literals below; a
            // null systemid becomes an empty string.
            string safesystemid = (systemid ?? "").Replace("'", "''");
            // Gathers one message per failed phase, each ending with "；". It is put under "error"
            // only when non-empty, so a run can show a result and an error together.
            string errors = "";
            try
            {
                //do 代码表
                strJBCod = "jb01,jb02,jb03,zb02,zb02_hiber";
                logwrite.WriteLoge("代码表:" + strJBCod);
                string[] arrJB = strJBCod.Split(',');
                for (int i = 0; i < arrJB.Length; i++)
                {
                    // sttblname tracks the table in progress so the catch block can name it. An
                    // exception stops the remaining tables of this phase only.
                    sttblname = arrJB[i].ToString();
                    GetKey get = new GetKey();
                    get.Keyname = "Dmcod";
                    get.Tblcod = arrJB[i].ToString();
                    ArrayList alJB = get.GetKeyValueCod(get.Keyname, get.Tblcod, nodeid);
                    logwrite.WriteLoge(get.Tblcod + ":[" + get.Number + "]");
                    if (alJB != null)
                    {
                        for (int k = 0; k < alJB.Count; k++)
                        {
                            string[] strcods = new string[] { alJB[k].ToString() };
                            // Enum.Parse accepts a numeric string, so "1" yields the HandleTypes
                            // member whose underlying value is 1.
                            EnumCommon.HandleTypes[] enumHandleTypes = new EnumCommon.HandleTypes[] { (EnumCommon.HandleTypes)System.Enum.Parse(typeof(EnumCommon.HandleTypes), "1") };
                            SolraDex.GBXXGL.Data.ObbevikCommon.DataReportDoObbevik(strcods, get.Tblcod, null, enumHandleTypes, "数据上报:" + get.Tblcod);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 上报代码表:" + sttblname + "时发生错误," + err.Message);
                errors += "上报代码表:" + sttblname + "时发生错误," + err.Message + "；";
            }
            try
            {
                // Lists the distinct tables configured for the requested systemid whose info-set
                // group is A or E, ordered by table code.
                string strSql0 = " select distinct a.tblcod, c.grpcod from s_fieldsdefine a "
                                          + " left join  S_FieldDefine_SysID b on a.id = b.S_FieldDefineID"
                                          + " left join s_infsetdefine c on c.tblcod = a.tblcod"
                                          + " where  b.systemid = '" + safesystemid + "' and (c.grpcod = 'A' or c.grpcod = 'E')  order by a.tblcod ";
                DataTable dt0 = DataSource.ExecuteQuery(strSql0);
                if (dt0.Rows.Count > 0)
                {
                    for (int i = 0; i < dt0.Rows.Count; i++)
                    {
                        DataRow dr0 = dt0.Rows[i];
                        // bjja23 and a23z3 are skipped; the comparison trims and lower-cases the
                        // value first.
                        if (dr0["tblcod"].ToString().ToLower().Trim() != "bjja23" && dr0["tblcod"].ToString().ToLower().Trim() != "a23z3")
                        {
                            strA00s = strA00s == "" ? dr0["tblcod"].ToString() : strA00s + "," + dr0["tblcod"].ToString();
                        }
                    }
                }

                // These are substring checks on the whole list, so a01_function is appended only
                // when that text appears nowhere in it; the same holds for a02_function.
                if (strA00s.ToLower().IndexOf("a01_function") == -1)
                {
                    strA00s += ",a01_function";
                }
                if (strA00s.ToLower().IndexOf("a02_function") == -1)
                {
                    strA00s += ",a02_function";
                }
                // The relation and history tables are always appended, whatever the query
                // returned.
                strA00s += ",a01_node_r,a01_jb01_r,a01_jb03_r,a01_infoset_modify_r,a01_node_move,a01_node_history";
                logwrite.WriteLoge("A表:" + strA00s);
                string[] arrA00s = strA00s.Split(',');
                for (int i = 0; i < arrA00s.Length; i++)
                {
                    sttblname = arrA00s[i].ToString();
                    GetKey get = new GetKey();
                    get.Keyname = "A00";
                    get.Tblcod = arrA00s[i].ToString();
                    // GetKeyValue returns a Hashtable of random GUID keys to batch strings, and
                    // sets Number to the rows that passed Filter4GB. Only the a01 count is kept,
                    // as the person total.
                    Hashtable htA00s = get.GetKeyValue(get.Keyname, get.Tblcod, nodeid);
                    if (arrA00s[i].ToString().Trim().ToLower() == "a01")
                    {
                        s_reportpersons_number = get.Number;
                    }
                    
                    logwrite.WriteLoge(get.Tblcod + ":[" + get.Number + "]");
                    if (htA00s != null)
                    {                        
                        // Hashtable order is unspecified, so the batches of one table may be sent
                        // in any order.
                        foreach (DictionaryEntry o in htA00s)
                        {
                            string[] strcod = new string[] { o.Value.ToString() };
                            string infotype_flag = "1";
                            // Single-record tables are sent with handle type "1", all others with
                            // "9". IsSingleTable runs one query per batch.
                            if (!IsSingleTable(get.Tblcod))
                            {
                                infotype_flag = "9";
                            }
                            EnumCommon.HandleTypes[] enumHandleTypes = new EnumCommon.HandleTypes[] { (EnumCommon.HandleTypes)System.Enum.Parse(typeof(EnumCommon.HandleTypes), infotype_flag) };
                            SolraDex.GBXXGL.Data.ObbevikCommon.DataReportDoObbevik(strcod, get.Tblcod, null, enumHandleTypes, "数据上报:" + get.Tblcod);
                        }
                     }
                }
            }
            catch (Exception err)
            {
                logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 上报人员表:"+ sttblname + "时发生错误," + err.Message);
                errors += "上报人员表:" + sttblname + "时发生错误," + err.Message + "；";
            }

            try
            {
                // Same table lookup as the person phase, but for group B and with no tables
                // excluded.
                string strSql0 = " select distinct a.tblcod, c.grpcod from s_fieldsdefine a "
                                          + " left join  S_FieldDefine_SysID b on a.id = b.S_FieldDefineID"
                                          + " left join s_infsetdefine c on c.tblcod = a.tblcod"
                                          + " where  b.systemid = '" + safesystemid + "' and c.grpcod = 'B'  order by a.tblcod ";
                DataTable dt0 = DataSource.ExecuteQuery(strSql0);
                if (dt0.Rows.Count > 0)
                {
                    for (int i = 0; i < dt0.Rows.Count; i++)
                    {
                        DataRow dr0 = dt0.Rows[i];
                        strB00s = strB00s == "" ? dr0["tblcod"].ToString() : strB00s + "," + dr0["tblcod"].ToString();
                    }
                }
                // Unit relation tables are always appended after the configured ones.
                strB00s += ",b01_node_r,b01_jb01_r,b01_jb02_r,b01_infoset_modify_r";

                logwrite.WriteLoge("B表:" + strB00s);
                string[] arrB00s = strB00s.Split(',');
                for (int i = 0; i < arrB00s.Length; i++)
                {
                    sttblname = arrB00s[i].ToString();
                    GetKey get = new GetKey();
                    get.Keyname = "B00";
                    get.Tblcod = arrB00s[i].ToString();
                    Hashtable htA00s = get.GetKeyValue(get.Keyname, get.Tblcod, nodeid);
                    // The b01 count becomes the unit total. InfoReport takes
                    // s_reportpersons_number from the person phase, so this phase must run after
                    // it.
                    if (arrB00s[i].ToString().Trim().ToLower() == "b01")
                    {
                        s_reportpersons_todonenum = get.Number;
                        InfoReport info = new InfoReport(s_reportpersons_number,
                                               s_reportpersons_havedonenum,
                                               s_reportpersons_todonenum,
                                               s_reportpersons_date,
                                               s_reportpersons_type,
                                               isonlynode,
                                               s_reportpersons_systemid,
                                               systemguid);
                    }

                    // The count logged is the number of rows that passed Filter4GB for this table.
                    logwrite.WriteLoge(get.Tblcod + ":[" + get.Number + "]");
                    if (htA00s != null)
                    {
                        foreach (DictionaryEntry o in htA00s)
                        {
                            string[] strcod = new string[] { o.Value.ToString() };
                            string infotype_flag = "1";
                            if (!IsSingleTable(get.Tblcod))
                            {
                                infotype_flag = "9";
                            }
                            EnumCommon.HandleTypes[] enumHandleTypes = new EnumCommon.HandleTypes[] { (EnumCommon.HandleTypes)System.Enum.Parse(typeof(EnumCommon.HandleTypes), infotype_flag) };
                            SolraDex.GBXXGL.Data.ObbevikCommon.DataReportDoObbevik(strcod, get.Tblcod, null, enumHandleTypes, "数据上报:" + get.Tblcod);
                        }
                    }
                }
               
            }
            catch (Exception err)
            {
                logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 上报单位表:" + sttblname + "时发生错误," + err.Message);
                errors += "上报单位表:" + sttblname + "时发生错误," + err.Message + "；";
            }
            
            try
            {
                string ConStrVal = ConfigurationManager.AppSettings["DBConStr"];
            }
            catch (Exception err)
            {
                logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 上报单位表:" + sttblname + "时发生错误," + err.Message);
                errors += "上报单位表:" + sttblname + "时发生错误," + err.Message + "；";
            }
            // Runs even when some phases failed, so the result text always appears and the errors
            // show alongside it.
            logwrite.WriteLoge("[" + System.DateTime.Now.ToString() + "] 数据上报产生消息完成！");
            // Either count stays 0 if its phase threw before reaching a01 or b01, or if that table
            // was not in the list.
            form.Ctx.Put("result", "数据上报产生消息完成！人员 " + s_reportpersons_number + " 人，单位 " + s_reportpersons_todonenum + " 个");
            if (errors != "") form.Ctx.Put("error", errors);
            logwrite.WriteLoge("------------------------------------------------------");
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 查询下级节点ID
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        private string GetSubNode(string nodeid)
        {
            // Depth-first walk over Z_Node_ZENVEREX_R. The result starts with the given id, and
            // each child's subtree string is appended in row order. Example: A has children B and
            // C, and B has child D, which gives "A,B,D,C". The walk needs the parent links to form
            // a tree.
            string strnodeid = nodeid;
            string strSql = "select * from Z_Node_ZENVEREX_R where parentid = '" + nodeid + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow drsub = dt.Rows[i];
                    string nodeids = GetSubNode(drsub["NodeID"].ToString());
                    // A recursive call always returns at least the child's own id, so for
                    // non-empty ids the non-empty test always passes.
                    strnodeid = nodeids != "" ? strnodeid + "," + nodeids : strnodeid ;
                }
            }
            return strnodeid;
        }
        /// <summary>
        /// 查询表是不是子集
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public bool IsSingleTable(string tablename)
        {
            // A table with no s_InfsetDefine row counts as single-record, giving handle type "1"
            // in the callers.
            bool flag = true;
            string strSql = "select issinglerecord from s_InfsetDefine where tblcod ='" + tablename + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                
                // The same query is run again as a scalar, so the value read is issinglerecord
                // from the first returned row.
                if (System.Convert.ToBoolean(DataSource.ExecuteScalar(strSql)))
                {
                    //存在且为true；
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            return flag;
        }
        /// <summary>
        /// do 上报人员
        /// </summary>
        /// <param name="strA00s"></param>
        /// <returns></returns>
        public bool DataReportPerson(string strA00s)
        {
            // Uses the same table list as the full person phase, but with the system id fixed at
            // '1011' rather than taken from the request.
            try
            {
                string strA00s2 = "";
                string strSql0 = " select distinct a.tblcod, c.grpcod from s_fieldsdefine a "
                                          + " left join  S_FieldDefine_SysID b on a.id = b.S_FieldDefineID"
                                          + " left join s_infsetdefine c on c.tblcod = a.tblcod"
                                          + " where  b.systemid = '1011' and (c.grpcod = 'A' or c.grpcod = 'E')  order by a.tblcod ";
                DataTable dt0 = DataSource.ExecuteQuery(strSql0);
                if (dt0.Rows.Count > 0)
                {
                    for (int i = 0; i < dt0.Rows.Count; i++)
                    {
                        DataRow dr0 = dt0.Rows[i];
                        if (dr0["tblcod"].ToString().ToLower().Trim() != "bjja23" && dr0["tblcod"].ToString().ToLower().Trim() != "a23z3")
                        {
                            strA00s2 = strA00s2 == "" ? dr0["tblcod"].ToString() : strA00s2 + "," + dr0["tblcod"].ToString();
                        }
                    }
                }

                if (strA00s2.ToLower().IndexOf("a01_function") == -1)
                {
                    strA00s2 += ",a01_function";
                }
                if (strA00s2.ToLower().IndexOf("a02_function") == -1)
                {
                    strA00s2 += ",a02_function";
                }
                strA00s2 += ",a01_node_r,a01_jb01_r,a01_jb03_r,a01_infoset_modify_r,a01_node_move,a01_node_history";
                string[] arrA00s = strA00s2.Split(',');
                for (int i = 0; i < arrA00s.Length; i++)
                {                    
                    // The caller's whole comma-separated selection goes into one array element,
                    // unsplit, and is sent once per table. Nothing is filtered per table.
                    string[] strcod = new string[] { strA00s };
                    string infotype_flag = "1";
                    if (!IsSingleTable(arrA00s[i].ToString()))
                    {
                        infotype_flag = "9";
                    }
                    EnumCommon.HandleTypes[] enumHandleTypes = new EnumCommon.HandleTypes[] { (EnumCommon.HandleTypes)System.Enum.Parse(typeof(EnumCommon.HandleTypes), infotype_flag) };
                    // The value 20 is passed through to DoObbevikReportDwOrPerson unchanged for
                    // every table.
                    SolraDex.GBXXGL.Data.ObbevikCommon.DoObbevikReportDwOrPerson(strcod, arrA00s[i].ToString(), null, enumHandleTypes, 20,"上报人员(" + arrA00s[i].ToString() + ")");
                }
            }
            catch (Exception)
            {
                // Any exception makes the method return false without saying which table failed.
                // Messages sent before the failure stay sent.
                return false;
            }
            return true;
        }
        /// <summary>
        /// do 上报单位（目前只识别当前单位，不识别下级单位，除代码表外)
        /// </summary>
        /// <param name="strB00s"></param>
        /// <returns></returns>
        public bool DataReportDW(string strB00s)
        {
            try
            {
                // Same group B lookup as the full unit phase, with the system id fixed at '1011'.
                string strSql0 = " select distinct a.tblcod, c.grpcod from s_fieldsdefine a "
                                          + " left join  S_FieldDefine_SysID b on a.id = b.S_FieldDefineID"
                                          + " left join s_infsetdefine c on c.tblcod = a.tblcod"
                                          + " where  b.systemid = '1011' and c.grpcod = 'B'  order by a.tblcod ";
                string strB00s2 = "";
                DataTable dt0 = DataSource.ExecuteQuery(strSql0);
                if (dt0.Rows.Count > 0)
                {
                    for (int i = 0; i < dt0.Rows.Count; i++)
                    {
                        DataRow dr0 = dt0.Rows[i];
                        strB00s2 = strB00s2 == "" ? dr0["tblcod"].ToString() : strB00s2 + "," + dr0["tblcod"].ToString();
                    }
                }
                // The fixed suffix ends with zb02 and zb02_hiber, so tables listed before them
                // receive the original unit selection.
                strB00s2 += ",b01_node_r,b01_jb01_r,b01_jb02_r,b01_infoset_modify_r,zb02,zb02_hiber";
                string[] arrB00s = strB00s2.Split(',');
                for (int i = 0; i < arrB00s.Length; i++)
                {
                    // For zb02_hiber, the selection is rewritten into "dmcod=dmparentcod" pairs
                    // limited to parent levels 0 and 1. If no rows match, strB00s is left
                    // unchanged.
                    if (arrB00s[i].ToString() == "zb02_hiber")
                    {
                        //Hiber标志只发送一二级
                        string strHiberb00s = "";
                        // Quote-doubling and the comma replacement turn "u1,u2" into
                        // in('u1','u2'). The rows are ordered by parent level and then by unit
                        // level.
                        string strSql = "select distinct (cast(zb02_hiber.dmcod as varchar(36))+'='+cast(zb02_hiber.dmparentcod as varchar(36))) as tempb00,dbo.[GetUnitLev](zb02_hiber.dmcod) as unitlev,dmparentlev   from zb02_hiber where dmcod in('"
                                       + strB00s.Replace("'", "''").Replace(",", "','") + "') and (dmparentlev='0' or dmparentlev='1') order by dmparentlev,unitlev";
                        DataTable dt = DataSource.ExecuteQuery(strSql);
                        if (dt.Rows.Count > 0)
                        {
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                DataRow dr = dt.Rows[j];
                                strHiberb00s = strHiberb00s == "" ? dr["tempb00"].ToString() : strHiberb00s + "," + dr["tempb00"].ToString();
                            }
                            // strB00s is overwritten, so every table handled after this point also
                            // receives the pairs instead of the original IDs.
                            strB00s = strHiberb00s;
                        }
                    }

                    string[] strcod = new string[] { strB00s };
                    string infotype_flag = "1";
                    if (!IsSingleTable(arrB00s[i].ToString()))
                    {
                        infotype_flag = "9";
                    }
                    EnumCommon.HandleTypes[] enumHandleTypes = new EnumCommon.HandleTypes[] { (EnumCommon.HandleTypes)System.Enum.Parse(typeof(EnumCommon.HandleTypes), infotype_flag) };
                    SolraDex.GBXXGL.Data.ObbevikCommon.DoObbevikReportDwOrPerson(strcod, arrB00s[i].ToString(), null, enumHandleTypes, 20,"上报单位(" + arrB00s[i].ToString() + ")");
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 查询处级别
        /// </summary>
        /// <returns></returns>
        private string GetReportPersonsType()
        {
            // Joins the name column of every Z_DutyLevel row with commas. The result is an empty
            // string when the table has no rows.
            string rptype = "";
            string strSql = "select * from Z_DutyLevel";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                rptype = rptype == "" ? dt.Rows[i]["name"].ToString() : rptype + "," + dt.Rows[i]["name"].ToString();
            }
            return rptype;
        }
    }

    /// <summary>
    /// 获取ID及代码场集合，每20条产生一个返回数据集合
    /// </summary>
    /// 
    public class GetKey
    {
        /// <summary>
        /// Batch size: at most 20 keys are comma-joined into one returned entry.
        /// </summary>
        private const int iCount = 20;
        /// <summary>
        /// Only ever incremented, so it adds up across calls on one instance. The action creates a
        /// new GetKey per table to keep the counts per table.
        /// </summary>
        private int number;//记录全部ID的数量
        private string keyname;//返回的字段名称
        private string tblcod;//表名

        /// <summary>
        /// 记录全部ID的数量
        /// </summary>
        public int Number
        {
            get
            {
                return number;
            }
            set
            {
                number = value;
            }
        }
        /// <summary>
        /// 返回的字段名称
        /// </summary>
        public string Keyname
        {
            get
            {
                return keyname;
            }
            set
            {
                keyname = value;
            }
        }
        /// <summary>
        /// 表名
        /// </summary>
        public string Tblcod
        {
            get
            {
                return tblcod;
            }
            set
            {
                tblcod = value;
            }
        }

        /// <summary>
        /// 获取代码表(hiber)的集合，每20条产生一个返回数据集合
        /// </summary>
        /// <returns></returns>
        public ArrayList GetKeyValueCod_Hiber(string keyname, string tblcod, string nodeid,string key)
        {
            string str = "";
            int q;
            ArrayList htlistVal = new ArrayList();
            string strSql = "";

            // A node list "n1,n2" becomes "n1','n2", which inside ('...') forms the SQL list
            // ('n1','n2').
            if (nodeid.IndexOf(',') >= 0)
                nodeid = nodeid.Replace(",", @"','").ToString();

            // Each row is a "dmcod=dmparentcod" string for codes in key that also appear as b00 in
            // b01_node_r, at parent levels 0 or 1. The string is aliased to keyname so the loop
            // can read it back by that name.
            strSql = "select distinct (cast(zb02_hiber.dmcod as varchar(36))+'='+cast(zb02_hiber.dmparentcod as varchar(36))) as "
                + keyname + ",dbo.[GetUnitLev](zb02_hiber.dmcod) as unitlev,dmparentlev   from zb02_hiber " +
                "inner join b01_node_r on zb02_hiber.dmcod = b01_node_r.b00  and (dmparentlev='0' or dmparentlev='1') and dmcod in ('"
                + key.Replace("'", "''").Replace(",", "','") + "') order by dmparentlev,unitlev ";

            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                q = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    //每{m}个产生一个数据集合
                    Hashtable ht = SolraDex.GBXXGL.Data.ObbevikCommon.Filter4GB(new string[] { dr[keyname].ToString() }, tblcod);
                    if (ht != null)
                    {
                        str = str == "" ? dr[keyname].ToString() : str + "," + dr[keyname].ToString();
                        // q counts the keys already in the batch. A batch is emitted when q
                        // reaches 19, or at the last row. Example: 45 kept rows give batches of
                        // 20, 20 and 5.
                        if (q == iCount - 1 || i == dt.Rows.Count - 1)
                        {
                            if (str != "")
                                htlistVal.Add(str);
                            q = 0;
                            str = "";
                        }
                        else
                        {
                            q++;
                        }
                        Number += 1;
                    }
                    else
                    {
                        // If the last row is dropped, any keys still pending are emitted here so
                        // the tail batch is not lost.
                        if (i == dt.Rows.Count - 1)
                        {
                            if (str != "")
                                htlistVal.Add(str);
                            q = 0;
                            str = "";
                        }
                    }
                }
            }
            return htlistVal;
        }

        /// <summary>
        /// 发送某单位下所有主管组织
        /// </summary>
        /// <param name="key"></param>
        /// <param name="nodeID"></param>
        public void SendHiber(string key, string nodeID)
        {
            // Fetches the level-0/1 hiber pairs for the given unit keys and sends each batch of up
            // to 20 as one message with handle type 1.
            ArrayList c = GetKeyValueCod_Hiber("Dmcod", "ZB02_HIBER", nodeID, key);
            if (c != null)
            {
                string[] strcods;
                for (int i = 0; i < c.Count; i++)
                {
                    strcods = new string[] { c[i].ToString() };
                    EnumCommon.HandleTypes[] enumHandleTypes = new EnumCommon.HandleTypes[]{(EnumCommon.HandleTypes)System.Enum.Parse(typeof(EnumCommon.HandleTypes), "1")};
                    SolraDex.GBXXGL.Data.ObbevikCommon.DataReportDoObbevik(strcods, "ZB02_HIBER", null, enumHandleTypes, "数据同步Hiber:ZB02_HIBER");
                }
            }
        }


        /// <summary>
        /// 解决层叠上报代码问题
        /// </summary>
        /// <param name="keyname"></param>
        /// <param name="tblcod"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public Hashtable GetKeyValueCode(string keyname, string tblcod, string nodeid)
        {

            // Uses the same query and batching as GetKeyValueCod, but stores batches in a
            // Hashtable under fresh GUIDs, so their order is not kept.
            string str = "";
            int q;
            Hashtable htlist = new Hashtable();
            string strSql = "";

            if (nodeid.IndexOf(',') >= 0)
                nodeid = nodeid.Replace(",", @"','").ToString();

            // zb02 selects a bare dmcod column, so reading dr[keyname] depends on keyname matching
            // "dmcod". DataTable column lookup ignores case, so "Dmcod" works.
            if (tblcod.ToLower() == "zb02" || tblcod.ToLower()=="zb02_hiber")
            {
                if (tblcod.Trim().ToLower() == "zb02")
                {
                    strSql = "select distinct dmcod from zb02 "
                              + "inner join b01_node_r on zb02.dmcod = b01_node_r.b00 and b01_node_r.nodeid in ('" + nodeid + "')";
                }
                if (tblcod.Trim().ToLower() == "zb02_hiber")
                {
                    // zb02_hiber yields "dmcod=dmparentcod" pairs for units linked to the listed
                    // nodes, limited to parent levels 0 and 1.
                    strSql = "select distinct (cast(zb02_hiber.dmcod as varchar(36))+'='+cast(zb02_hiber.dmparentcod as varchar(36))) as " 
                        + keyname +",dbo.[GetUnitLev](zb02_hiber.dmcod) as unitlev,dmparentlev   from zb02_hiber " +
                        "inner join b01_node_r on zb02_hiber.dmcod = b01_node_r.b00 and b01_node_r.nodeid in ('" + nodeid + "') and (dmparentlev='0' or dmparentlev='1') order by dmparentlev,unitlev ";
                }
            }
            else
            {
                // Any other code table yields "dmcod=nodeid" strings for rows whose nodeid is in
                // the list.
                strSql = "select (dmcod+'='+cast(nodeid as varchar(36))) as " + keyname + " from " + tblcod + " where nodeid in ('" + nodeid + "')";
            }
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                q = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    //每{m}个产生一个数据集合
                    Hashtable ht = SolraDex.GBXXGL.Data.ObbevikCommon.Filter4GB(new string[] { dr[keyname].ToString() }, tblcod);
                    // Batching matches GetKeyValueCod_Hiber: up to 20 keys per entry, with
                    // leftover keys flushed at the last row.
                    if (ht != null)
                    {
                        str = str == "" ? dr[keyname].ToString() : str + "," + dr[keyname].ToString();
                        if (q == iCount - 1 || i == dt.Rows.Count - 1)
                        {
                            if (str != "")
                                htlist.Add(Guid.NewGuid(), str);
                            q = 0;
                            str = "";
                        }
                        else
                        {
                            q++;
                        }
                        Number += 1;
                    }
                    else
                    {
                        if (i == dt.Rows.Count - 1)
                        {
                            if (str != "")
                                htlist.Add(Guid.NewGuid(), str);
                            q = 0;
                            str = "";
                        }
                    }
                }
            }
            return htlist;
        }

        /// <summary>
        /// 获取代码(可能层叠)的集合，每20条产生一个返回数据集合
        /// </summary>
        /// <returns></returns>
        public ArrayList GetKeyValueCod(string keyname, string tblcod, string nodeid)
        {
            // The entry point for code tables in Execute. It returns batches as an ArrayList in
            // query order, and its query choice matches GetKeyValueCode.
            string str = "";
            int q;
            ArrayList htlistVal = new ArrayList();
            string strSql = "";

            if (nodeid.IndexOf(',') >= 0)
                nodeid = nodeid.Replace(",", @"','").ToString();

            // Both checks lower-case the name, but only the inner ones trim it. A padded "zb02 "
            // takes neither branch and leaves strSql empty.
            if (tblcod.ToLower() == "zb02" || tblcod.ToLower() == "zb02_hiber")
            {
                if (tblcod.Trim().ToLower() == "zb02")
                {
                    strSql = "select distinct dmcod from zb02 "
                               + "inner join b01_node_r on zb02.dmcod = b01_node_r.b00 and b01_node_r.nodeid in ('" + nodeid + "')";
                }
                if (tblcod.Trim().ToLower() == "zb02_hiber")
                {
                    strSql = "select distinct (cast(zb02_hiber.dmcod as varchar(36))+'='+cast(zb02_hiber.dmparentcod as varchar(36))) as "
                        + keyname + ",dbo.[GetUnitLev](zb02_hiber.dmcod) as unitlev,dmparentlev   from zb02_hiber " +
                        "inner join b01_node_r on zb02_hiber.dmcod = b01_node_r.b00 and b01_node_r.nodeid in ('" + nodeid + "') and (dmparentlev='0' or dmparentlev='1') order by dmparentlev,unitlev ";
                }
            }
            else
            {
                // For ordinary code tables, each key is "dmcod=nodeid", limited to rows of the
                // listed nodes.
                strSql = "select (dmcod+'='+cast(nodeid as varchar(36))) as " + keyname + " from " + tblcod + " where nodeid in ('" + nodeid + "')";
            }
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                q = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    //每{m}个产生一个数据集合
                    Hashtable ht = SolraDex.GBXXGL.Data.ObbevikCommon.Filter4GB(new string[] { dr[keyname].ToString() }, tblcod);
                    if (ht != null)
                    {
                        str = str == "" ? dr[keyname].ToString() : str + "," + dr[keyname].ToString();
                        // Example: 21 kept rows give a batch of 20 when q reaches 19, then a batch
                        // of 1 at the last row.
                        if (q == iCount - 1 || i == dt.Rows.Count - 1)
                        {
                            if (str != "")
                                htlistVal.Add(str);
                            q = 0;
                            str = "";
                        }
                        else
                        {
                            q++;
                        }
                        Number += 1;
                    }
                    else
                    {
                        if (i == dt.Rows.Count - 1)
                        {
                            if (str != "")
                                htlistVal.Add(str);
                            q = 0;
                            str = "";
                        }
                    }
                }
            }
            return htlistVal;
        }
        /// <summary>
        /// 获取A表和B表的集合，每20条产生一个返回数据集合
        /// </summary>
        /// <returns></returns>
        public Hashtable GetKeyValue(string keyname, string tblcod, string nodeid)
        {
            string str = "";
            string strSql = "";
            Hashtable htlist = new Hashtable();

            if (nodeid.IndexOf(',') >= 0)
                nodeid = nodeid.Replace(",", @"','").ToString();

            // keyname "A00" picks person tables; anything else is treated as a unit table keyed on
            // b00.
            if (keyname == "A00")
            {
                if (tblcod.Trim().ToLower() == "a01_node_r")
                {
                    // The node relation table sends "a00=nodeid" pairs for every person linked to
                    // a listed node.
                    strSql = "select distinct (cast(a00 as varchar(36))+'='+cast(nodeid as varchar(36))) as " + keyname + " from " + tblcod
                        + " where nodeid in ('" + nodeid + "')";
                }
                else if (tblcod.Trim().ToLower() == "a01_jb01_r" || tblcod.Trim().ToLower() == "a01_jb03_r")
                {
                    // The jb01/jb03 relations are joined to a01, so only persons present in a01
                    // are sent, as "a00=nodeid" pairs.
                    strSql = "select distinct (cast(a.a00 as varchar(36))+'='+cast(a.nodeid as varchar(36))) as " + keyname + " from " + tblcod + " a " +
                        " inner join a01 b on a.a00 = b.a00 and a.nodeid in ('" + nodeid + "')";
                }
                else
                {
                    // Other person tables send bare a00 values, limited to persons linked to a
                    // listed node. The a00 column is read back as "A00" because column lookup
                    // ignores case.
                    strSql = "select distinct a.a00 from " + tblcod + " a " +
                    " inner join a01_node_r b on a.a00 = b.a00 and b.nodeid in ('" + nodeid + "')";
                }
            }
            else
            {
                if (tblcod.Trim().ToLower() == "b01_node_r")
                {
                    // Unit-side counterparts of the person queries: "b00=nodeid" pairs for
                    // b01_node_r, pairs joined to b01 for jb01/jb02, and bare b00 otherwise.
                    strSql = "select distinct (cast(b00 as varchar(36))+'='+cast(nodeid as varchar(36))) as " + keyname + " from " + tblcod
                        + " where nodeid in ('" + nodeid + "')";
                }
                else if (tblcod.Trim().ToLower() == "b01_jb01_r" || tblcod.Trim().ToLower() == "b01_jb02_r")
                {
                    strSql = "select distinct (cast(a.b00 as varchar(36))+'='+cast(a.nodeid as varchar(36))) as " + keyname + " from " + tblcod + " a " +
                        " inner join b01 b on a.b00 = b.b00 and a.nodeid in ('" + nodeid + "')";
                }
                else
                {
                    strSql = "select distinct a.b00 from " + tblcod + " a " +
                    " inner join b01_node_r b on a.b00 = b.b00 and b.nodeid in ('" + nodeid + "')";
                }
            }
            // i counts the keys in the current batch, with the same roles as q in the other
            // methods.
            int i;
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                i = 0;
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    DataRow dr = dt.Rows[j];

                    Hashtable ht = SolraDex.GBXXGL.Data.ObbevikCommon.Filter4GB(new string[] { dr[keyname].ToString() }, tblcod);
                    if (ht != null)
                    {
                        //每{m}个产生一个数据集合
                        str = str == "" ? dr[keyname].ToString() : str + "," + dr[keyname].ToString();
                        // An entry is emitted when the batch holds 20 keys or the last row is
                        // reached. Each entry is stored under a new GUID.
                        if (i == iCount - 1 || j == dt.Rows.Count - 1)
                        {
                            if (str != "")
                                htlist.Add(Guid.NewGuid(), str);
                            i = 0;
                            str = "";
                        }
                        else
                        {
                            i++;
                        }
                        Number += 1;
                    }
                    else
                    {
                        // A dropped last row still flushes the pending keys. When every row is
                        // dropped, the table is empty and Number is unchanged.
                        if (j == dt.Rows.Count - 1)
                        {
                            if (str != "")
                                htlist.Add(Guid.NewGuid(), str);
                            i = 0;
                            str = "";
                        }
                    }
                }
            }
            return htlist;
        }
    }
}
