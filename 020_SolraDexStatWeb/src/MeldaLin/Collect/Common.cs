/*
 * Rolls up report data from a parent unit's child units into the parent, either for every group
 * linked to the unit, for one group, or for one template. The public Collect overloads look up the
 * group type and hand off to collectGroup or collectTemplate. Those clear the parent's old rows,
 * then either run a per-group stored procedure (type "2") or sum the children's cell values into
 * tblName and call ComUtil.Compute, followed by optional roll-ups of comments, postils and
 * attached files. ChildUnit is SQL text, normally built by GetUnitSql from the table GetHiberName
 * picks, and is spliced into "Uid in (...)" filters, so it must be a query returning one column of
 * unit ids. The overloads that carry isCollectD let callers skip the data delete and sum while the
 * other steps still run.
 */
using System;
using System.Data;
using System.Collections;
using SolraDex.Stat.Web.MeldaLin.CollectPostil;
using SolraDex.Stat.Web.Util;
namespace SolraDex.Stat.Web.MeldaLin.Collect
{
    /// <summary>
    /// Stateless set of static methods; every step reads and writes through DataSource, so the
    /// order of the deletes and inserts inside a method is the only sequencing there is.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Entry point without the data flag, so data is always cleared and re-summed. An empty gid
        /// means every group the unit is related to; otherwise tid chooses between the whole group
        /// and one template.
        /// </summary>
        public static void Collect(string uid, 
            string cid, 
            string gid,
            string tid,
            string tblName,
            string strChildUnit,
            bool isCollectP,
            bool isCollectF,
            bool isCollectC
            )
        {
            string strSql = string.Empty;
            // gid "" fans out over each distinct Gid in Stat_RptUnitRptRelate for this unit; a
            // null gid is not equal to "" and takes the else branch instead.
            if (gid == "")
            {
                //说明是汇总所有的组表
                strSql = "Select distinct Gid from Stat_RptUnitRptRelate where Uid ='{0}'";
                strSql = string.Format(strSql, uid);
                DataTable grpTable = DataSource.ExecuteQuery(strSql);
                foreach (DataRow row in grpTable.Rows)
                {
                    string rowGid = row["Gid"].ToString();
                    //得到组表大类
                    string sqlGrouType = "select grpType from Stat_rptGroups where gid='{0}'";
                    sqlGrouType = string.Format(sqlGrouType, rowGid);

                    // The group type is fetched separately for each related Gid inside the loop,
                    // one query per group.
                    DataTable grouTypeTable = DataSource.ExecuteQuery(sqlGrouType);
                    // A Gid with no Stat_rptGroups row has no grpType and is skipped silently
                    // rather than collected with a default type.
                    if (grouTypeTable.Rows.Count > 0)
                    {
                        // Only the first column of the first row is used; grpType "2" later
                        // selects the stored-procedure path, and any other value selects the
                        // summing path.
                        string grouType = grouTypeTable.Rows[0][0].ToString();
                        collectGroup(uid, cid, rowGid, tblName, grouType, 
                            strChildUnit, isCollectP , isCollectF , isCollectC);
                    }
                }

            }
            else
            {
                //说明是汇总当前的组表

                //得到组表大类
                string sqlGrouType = "Select grpType from Stat_rptGroups where gid='{0}'";
                sqlGrouType = string.Format(sqlGrouType, gid);

                DataTable grouTypeTable = DataSource.ExecuteQuery(sqlGrouType);
                // When the given gid is unknown in Stat_rptGroups, nothing is collected at all.
                if (grouTypeTable.Rows.Count > 0)
                {
                    string grouType = grouTypeTable.Rows[0][0].ToString();
                    // An empty tid collects all templates of the group; any other tid restricts
                    // the work to that one template.
                    if (tid == "")
                    {
                        //说明是汇总一个组表
                        collectGroup(uid, cid, gid, tblName, grouType, 
                            strChildUnit, isCollectP, isCollectF, isCollectC);

                    }
                    else
                    {
                        //说明是汇总一张组表
                        collectTemplate(uid, cid, gid, tid, tblName, grouType,
                            strChildUnit, isCollectP, isCollectF, isCollectC);

                    }
                }
            }

        }
        /// <summary>
        /// Same dispatch as the overload above, but isCollectD is passed through so the callee can
        /// leave the existing collected data in tblName untouched.
        /// </summary>
        public static void Collect(string uid, 
            string cid, 
            string gid,
            string tid,
            string tblName,
            string strChildUnit,
            bool isCollectP,
            bool isCollectF,
            bool isCollectC,
            bool isCollectD
            )
        {
            string strSql = string.Empty;
            if (gid == "")
            {
                //说明是汇总所有的组表
                strSql = "Select distinct Gid from Stat_RptUnitRptRelate where Uid ='{0}'";
                strSql = string.Format(strSql, uid);
                DataTable grpTable = DataSource.ExecuteQuery(strSql);
                foreach (DataRow row in grpTable.Rows)
                {
                    string rowGid = row["Gid"].ToString();
                    //得到组表大类
                    string sqlGrouType = "select grpType from Stat_rptGroups where gid='{0}'";
                    sqlGrouType = string.Format(sqlGrouType, rowGid);

                    DataTable grouTypeTable = DataSource.ExecuteQuery(sqlGrouType);
                    if (grouTypeTable.Rows.Count > 0)
                    {
                        string grouType = grouTypeTable.Rows[0][0].ToString();
                        // Each group is collected on its own; an exception from one group leaves
                        // the foreach, so the groups after it are not collected.
                        collectGroup(uid, cid, rowGid, tblName, grouType, 
                            strChildUnit, isCollectP , isCollectF , isCollectC,isCollectD);
                    }
                }

            }
            else
            {
                //说明是汇总当前的组表

                //得到组表大类
                string sqlGrouType = "Select grpType from Stat_rptGroups where gid='{0}'";
                sqlGrouType = string.Format(sqlGrouType, gid);

                DataTable grouTypeTable = DataSource.ExecuteQuery(sqlGrouType);
                if (grouTypeTable.Rows.Count > 0)
                {
                    string grouType = grouTypeTable.Rows[0][0].ToString();
                    if (tid == "")
                    {
                        //说明是汇总一个组表
                        collectGroup(uid, cid, gid, tblName, grouType, 
                            strChildUnit, isCollectP, isCollectF, isCollectC,isCollectD);

                    }
                    else
                    {
                        //说明是汇总一张组表
                        collectTemplate(uid, cid, gid, tid, tblName, grouType,
                            strChildUnit, isCollectP, isCollectF, isCollectC,isCollectD);

                    }
                }
            }

        }
        #region collectGroup
        /// <summary>
        /// 汇总一个组
        /// </summary>
        /// <param name="uid">单位</param>
        /// <param name="cid">任务号</param>
        /// <param name="gid">组的Gid</param>
        /// <param name="tblName">临时的Stat_RptCollect表</param>
        public static void collectGroup(string uid, 
            string cid, 
            string gid,
            string tblName, 
            //组表大小类型
            string GrpType, 
            string ChildUnit,
            bool isCollectP,
            bool isCollectF,
            bool isCollectC
            )
        {
            // Read from the ASP.NET session on every call; concatenating with "" turns a missing
            // value into an empty string, so only an exact "2015" takes the alternate postil path.
            string sysID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
            //首先清空Stat_RptCollect本单位所有组的数据
            string sql = "Delete From {0} where Uid='{1}' and Tid in (Select Tid From Stat_RptTemplates Where Gid='{2}')";
            // Clears the parent's rows in tblName for every template of the group before the
            // insert below, so re-running the collection replaces the sums rather than duplicating
            // them.
            sql = string.Format(sql, tblName, uid, gid);
            DataSource.ExecuteNonQuery(sql);
            string strSql;
            // Comments are cleared for the whole group here even when grpType is "2", a path on
            // which collectComments is never called afterwards.
            if (isCollectC)
            {
                //清空批注
                sql = "Delete From [Stat_RptComment{0}] Where Uid='{1}' and Tid in (Select Tid from Stat_RptTemplates where Gid='{2}')";
                sql = string.Format(sql, cid, uid, gid);
                DataSource.ExecuteNonQuery(sql);
            }
            if (GrpType == "2")//大类汇总
            {
                // Builds a call of the group's own procedure P_RptViewData{gid} with uid, gid and
                // an empty template id. This path skips the summing, formula, postil and
                // attachment steps.
                strSql = "[P_RptViewData" + gid + "] '" + uid + "','" + gid + "',''";
                DataSource.ExecuteNonQuery(strSql);

            }
            else
            {//小类汇总

                // Children are matched through the ChildUnit subquery. Templates are matched by
                // the ones related to the parent for this group, not by Stat_RptTemplates as in
                // the delete above.
                string strFilter = " Uid in (" + ChildUnit + ") and Tid in (select tid from Stat_RptUnitRptRelate where uid='" + uid + "' and gid='" + gid + "')";

                // Finds the largest v_type among the children's rows; a NULL v_type counts as 0.
                string strChild1 = "select max(isnull(v_type,0)) as intType from [Stat_RptData" + cid + "]  where " + strFilter;
                DataTable dt1 = DataSource.ExecuteQuery(strChild1);
                int defaultType = 0;

                // MAX over no rows yields NULL, which reads back as an empty string, so a group
                // without child data falls back to 0.
                if (dt1.Rows[0]["intType"].ToString() == "")
                    defaultType = 0;
                else
                    defaultType = int.Parse(dt1.Rows[0]["intType"].ToString());

                // Each child value is rescaled to the largest v_type before summing. With
                // defaultType 2, a value of 5 with v_type 0 becomes 5*10^2 = 500 and a value of 3
                // with v_type 2 stays 3, so the cell stores 503 with v_Type 2. Rows are summed per
                // tid, RelRid, RowId and ColId and written under the parent uid.
                strSql = "insert into " + tblName + " (Uid,Tid,RelRid,RowId,ColId,Val,v_Type) " +
                                "select '" + uid + "',tid,RelRid,RowId,ColId,sum(Val * power(10,(" + defaultType + " -  isnull(v_type,0)))) ," + defaultType +
                                " from [Stat_RptData" + cid + "] where " + strFilter + " group by tid,RelRid,RowId,ColId";

                DataSource.ExecuteNonQuery(strSql);
                //汇总所有单位CID任务号的所有公式指标
                strSql = "select distinct Tid from Stat_RptUnitRptRelate where Uid ='"
                    + uid + "' and gid='" + gid + "'";
                // The template list comes from the parent's relations for this group, and the
                // per-template comment, postil and file steps below cover exactly these templates.
                DataTable templateTable = DataSource.ExecuteQuery(strSql);

                //计算指标公式
                ComUtil myCom = new ComUtil();
                // Runs after the summed rows are in tblName; "G" with an empty template id passes
                // the whole group and that table to ComUtil.
                Hashtable msg = myCom.Compute("G", uid, cid, gid, "", tblName);
                //批注，附件，特定批注，填报批注
                foreach (DataRow row in templateTable.Rows)
                {
                    string tid = row["tid"].ToString();
                    //汇总批注
                    if (isCollectC)
                    {
                        // collectComments appends to the parent's comments, which is why they were
                        // deleted at the start of this method.
                        collectComments(uid, cid, tid, ChildUnit);
                    }

                    if (isCollectP)
                    {
                        // Under "2015" the postils come from the CollectPostil class instead of
                        // this class's collectPostils, and template extension data is also rolled
                        // up.
                        if(sysID=="2015"){
                            
                            //汇总批注
                            SolraDex.Stat.Web.MeldaLin.CollectPostil.Collect.collectPostils(uid, cid,tid, ChildUnit);
                            string str="3e1186d8-d2f6-48fe-a826-4405235ed370,ad122233-665e-4b75-95b4-3c9ac8282ab5,8b98d3f9-ced6-4761-80c9-b842054d12c5,ca3a0e83-c1e2-4e8d-8c0f-367dae59df82,f23150c9-06cf-484b-96a3-41b81aa5cc05,d59771ad-919c-4042-b268-59a81c9a5f68";
                            // The tid is lowered and searched as a substring of the comma-joined
                            // list. Only these templates get the extra value adjustment, and it
                            // runs before collectTemplatesExpDatas is called for the same
                            // template.
                            if(str.IndexOf(tid.ToLower())>-1){
                                updateSpecialTemplatesExpDatas(uid, cid, tid, ChildUnit);
                            }
                            SolraDex.Stat.Web.MeldaLin.CollectPostil.Collect.collectTemplatesExpDatas(uid,cid,tid,ChildUnit);
                            
                        }else{
                    //        汇总批注
                            collectPostils(uid, cid, tid, ChildUnit);
                        }
                    }
                    //汇总附件
                    if (isCollectF)
                    {
                        // Attachments are copied per template; collectDatafiles clears the
                        // parent's own copies first.
                        collectDatafiles(uid, cid, tid, ChildUnit);
                    }
                }
            }

        }

        /// <summary>
        /// 汇总一个组
        /// </summary>
        /// <param name="uid">单位</param>
        /// <param name="cid">任务号</param>
        /// <param name="gid">组的Gid</param>
        /// <param name="tblName">临时的Stat_RptCollect表</param>
        public static void collectGroup(string uid,
            string cid,
            string gid,
            string tblName,
            //组表大小类型
            string GrpType,
            string ChildUnit,
            bool isCollectP,
            bool isCollectF,
            bool isCollectC,
            bool isCollectD
            )
        {
            // Same flow as the overload above. Each data step is gated by isCollectD, while on the
            // summing path Compute and the per-template comment, postil and file steps always run.
            string sysID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
            //首先清空Stat_RptCollect本单位所有组的数据
            string sql = "";
            // With isCollectD false, the parent's previously collected rows stay in tblName and
            // Compute below runs over them as they are.
            if (isCollectD)
            {

                 sql = "Delete From {0} where Uid='{1}' and Tid in (Select Tid From Stat_RptTemplates Where Gid='{2}')";
                sql = string.Format(sql, tblName, uid, gid);
                DataSource.ExecuteNonQuery(sql);
            }
            string strSql;

            if (isCollectC)
            {
                //清空批注
                sql = "Delete From [Stat_RptComment{0}] Where Uid='{1}' and Tid in (Select Tid from Stat_RptTemplates where Gid='{2}')";
                sql = string.Format(sql, cid, uid, gid);
                DataSource.ExecuteNonQuery(sql);
            }

            if (GrpType == "2")//大类汇总
            {
                // For grpType "2" the stored procedure is the only data step, so with isCollectD
                // false this branch does nothing.
                if (isCollectD)
                {
                    strSql = "[P_RptViewData" + gid + "] '" + uid + "','" + gid + "',''";
                    DataSource.ExecuteNonQuery(strSql);
                }
            }
            else
            {//小类汇总
                if (isCollectD)
                {

                    // Same filter, rescaling and grouped insert as in the three-flag overload.
                    string strFilter = " Uid in (" + ChildUnit + ") and Tid in (select tid from Stat_RptUnitRptRelate where uid='" + uid + "' and gid='" + gid + "')";

                    string strChild1 = "select max(isnull(v_type,0)) as intType from [Stat_RptData" + cid + "]  where " + strFilter;
                    DataTable dt1 = DataSource.ExecuteQuery(strChild1);
                    int defaultType = 0;

                    if (dt1.Rows[0]["intType"].ToString() == "")
                        defaultType = 0;
                    else
                        defaultType = int.Parse(dt1.Rows[0]["intType"].ToString());

                    strSql = "insert into " + tblName + " (Uid,Tid,RelRid,RowId,ColId,Val,v_Type) " +
                                    "select '" + uid + "',tid,RelRid,RowId,ColId,sum(Val * power(10,(" + defaultType + " -  isnull(v_type,0)))) ," + defaultType +
                                    " from [Stat_RptData" + cid + "] where " + strFilter + " group by tid,RelRid,RowId,ColId";
                    DataSource.ExecuteNonQuery(strSql);


                }
                //汇总所有单位CID任务号的所有公式指标
                strSql = "select distinct Tid from Stat_RptUnitRptRelate where Uid ='"
                    + uid + "' and gid='" + gid + "'";
                DataTable templateTable = DataSource.ExecuteQuery(strSql);

                //计算指标公式
                ComUtil myCom = new ComUtil();
                // Not gated by isCollectD, so ComUtil.Compute is called even when no new data was
                // summed.
                Hashtable msg = myCom.Compute("G", uid, cid, gid, "", tblName);
                //批注，附件，特定批注，填报批注
                foreach (DataRow row in templateTable.Rows)
                {
                    string tid = row["tid"].ToString();
                    //汇总批注
                    if (isCollectC)
                    {
                        collectComments(uid, cid, tid, ChildUnit);
                    }

                    if (isCollectP)
                    {
                        if (sysID == "2015")
                        {
                            //汇总批注
                            SolraDex.Stat.Web.MeldaLin.CollectPostil.Collect.collectPostils(uid, cid, tid, ChildUnit);
                            string str = "3e1186d8-d2f6-48fe-a826-4405235ed370,ad122233-665e-4b75-95b4-3c9ac8282ab5,8b98d3f9-ced6-4761-80c9-b842054d12c5,ca3a0e83-c1e2-4e8d-8c0f-367dae59df82,f23150c9-06cf-484b-96a3-41b81aa5cc05,d59771ad-919c-4042-b268-59a81c9a5f68";
                            if (str.IndexOf(tid.ToLower()) > -1)
                            {
                                updateSpecialTemplatesExpDatas(uid, cid, tid, ChildUnit);
                            }
                            SolraDex.Stat.Web.MeldaLin.CollectPostil.Collect.collectTemplatesExpDatas(uid, cid, tid, ChildUnit);

                        }
                        else
                        {
                            //        汇总批注
                            collectPostils(uid, cid, tid, ChildUnit);
                        }
                    }
                    //汇总附件
                    if (isCollectF)
                    {
                        collectDatafiles(uid, cid, tid, ChildUnit);
                    }
                }
            }

        }

        #endregion


        #region collectTemplate
        /// <summary>
        /// 汇总一张表
        /// </summary>
        /// <param name="uid">单位</param>
        /// <param name="cid">任务号</param>
        /// <param name="gid">组的Gid</param>
        /// <param name="tblName">临时的Stat_RptCollect表</param>
        public static void collectTemplate(string uid, 
            string cid, 
            string gid,string tid,
            string tblName, 
            //组表大小类型
            string GrpType, 
            string ChildUnit,
            bool isCollectP,
            bool isCollectF,
            bool isCollectC)
        {
            // Single-template version of collectGroup: every delete, the filter and the Compute
            // call are scoped by tid instead of by the group's template list.
            string sysID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
            //首先清空Stat_RptCollect本单位所有组的数据
            string sql = "delete from {0} where Uid='{1}' and Tid = '{2}'";
            // Only this template's rows for the parent are removed, so other templates of the
            // group keep their collected data.
            sql = string.Format(sql, tblName, uid, tid);
            DataSource.ExecuteNonQuery(sql);

            if (isCollectC)
            {
                //清空批注
                sql = "delete from [stat_RptComment{0}] where Uid='{1}' and Tid = '{2}'";
                sql = string.Format(sql, cid, uid, tid);
                DataSource.ExecuteNonQuery(sql);
            }

            string strSql;
            if (GrpType == "2")//大类汇总
            {
               
                // The procedure receives the tid as its third argument, where the group path
                // passes an empty string.
                strSql = "[P_RptViewData" + gid + "] '" + uid + "','" + gid + "','" + tid + "'";
                DataSource.ExecuteNonQuery(strSql);
            }
            else
            {//小类汇总
                // ChildUnit again supplies the unit ids, and tid is matched directly without
                // checking Stat_RptUnitRptRelate.
                string strFilter = "Uid in (" + ChildUnit + ") and Tid ='" + tid + "'";
                DataTable dt = DataSource.ExecuteQuery("select max(isnull(v_type,0)) as intType from [Stat_RptData" + cid +
                    "] where " + strFilter);

                int intMaxDataType = 0;
                // Same NULL-to-0 fallback as in collectGroup when no child has rows for this
                // template.
                if (dt.Rows[0]["intType"].ToString() == "")
                    intMaxDataType = 0;
                else
                    intMaxDataType = int.Parse(dt.Rows[0]["intType"].ToString());

                // Same rescale-and-sum as collectGroup. Each Val is multiplied by
                // 10^(intMaxDataType - v_type), so all children share the largest v_type before
                // the totals are stored.
                strSql = "insert into " + tblName + " (Uid,Tid,RelRid,RowId,ColId,Val,v_Type) " +
                                "select '" + uid + "',tid,RelRid,RowId,ColId,sum(Val * power(10,(" + intMaxDataType + " -  isnull(v_type,0)))) ," + intMaxDataType +
                                " from [Stat_RptData" + cid + "] where " + strFilter + " group by tid,RelRid,RowId,ColId";
                DataSource.ExecuteNonQuery(strSql);
                ComUtil myCom = new ComUtil();
                // "T" with the tid restricts the call to this template. It must follow the insert
                // so the summed values are already in tblName.
                Hashtable msg = myCom.Compute("T", uid, cid, gid, tid, tblName);

                if (isCollectC)
                {
                    collectComments(uid, cid, tid, ChildUnit);
                }

                if (isCollectP)
                {
                    // Same "2015" split as in collectGroup, applied to this one template.
                    if(sysID=="2015"){
                        
                            //汇总批注
                            SolraDex.Stat.Web.MeldaLin.CollectPostil.Collect.collectPostils(uid, cid,tid, ChildUnit);
                            string str="3e1186d8-d2f6-48fe-a826-4405235ed370,ad122233-665e-4b75-95b4-3c9ac8282ab5,8b98d3f9-ced6-4761-80c9-b842054d12c5,ca3a0e83-c1e2-4e8d-8c0f-367dae59df82,f23150c9-06cf-484b-96a3-41b81aa5cc05,d59771ad-919c-4042-b268-59a81c9a5f68";
                            if(str.IndexOf(tid.ToLower())>-1){
                                updateSpecialTemplatesExpDatas(uid, cid, tid, ChildUnit);
                            }
                            SolraDex.Stat.Web.MeldaLin.CollectPostil.Collect.collectTemplatesExpDatas(uid,cid,tid,ChildUnit);
                        }else{
                    //        汇总批注
                            collectPostils(uid, cid, tid, ChildUnit);
                    }
                }

                //汇总附件
                if (isCollectF)
                {
                    collectDatafiles(uid, cid, tid, ChildUnit);
                }
            }

        }


         /// <summary>
        /// 汇总一张表
        /// </summary>
        /// <param name="uid">单位</param>
        /// <param name="cid">任务号</param>
        /// <param name="gid">组的Gid</param>
        /// <param name="tblName">临时的Stat_RptCollect表</param>
        public static void collectTemplate(string uid, 
            string cid, 
            string gid,string tid,
            string tblName, 
            //组表大小类型
            string GrpType, 
            string ChildUnit,
            bool isCollectP,
            bool isCollectF,
            bool isCollectC,
            bool isCollectD)
        {
            // Same as the overload above, except the tblName delete and the summing are gated by
            // isCollectD. On the non-"2" path, Compute and the comment, postil and file steps
            // still run.
            string sysID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
            //首先清空Stat_RptCollect本单位所有组的数据
            string sql = "";
            if (isCollectD)
            {
                sql = "delete from {0} where Uid='{1}' and Tid = '{2}'";
                sql = string.Format(sql, tblName, uid, tid);
                DataSource.ExecuteNonQuery(sql);
            }
            if (isCollectC)
            {
                //清空批注
                sql = "delete from [stat_RptComment{0}] where Uid='{1}' and Tid = '{2}'";
                sql = string.Format(sql, cid, uid, tid);
                DataSource.ExecuteNonQuery(sql);
            }

            string strSql;
            if (GrpType == "2")//大类汇总
            {
                // With grpType "2" and isCollectD false, no data step runs for this template.
                if (isCollectD)
                {
                    strSql = "[P_RptViewData" + gid + "] '" + uid + "','" + gid + "','" + tid + "'";
                    DataSource.ExecuteNonQuery(strSql);
                }
            }
            else
            {//小类汇总
                if (isCollectD)
                {
                    string strFilter = "Uid in (" + ChildUnit + ") and Tid ='" + tid + "'";
                    DataTable dt = DataSource.ExecuteQuery("select max(isnull(v_type,0)) as intType from [Stat_RptData" + cid +
                        "] where " + strFilter);

                    int intMaxDataType = 0;
                    if (dt.Rows[0]["intType"].ToString() == "")
                        intMaxDataType = 0;
                    else
                        intMaxDataType = int.Parse(dt.Rows[0]["intType"].ToString());

                    strSql = "insert into " + tblName + " (Uid,Tid,RelRid,RowId,ColId,Val,v_Type) " +
                                    "select '" + uid + "',tid,RelRid,RowId,ColId,sum(Val * power(10,(" + intMaxDataType + " -  isnull(v_type,0)))) ," + intMaxDataType +
                                    " from [Stat_RptData" + cid + "] where " + strFilter + " group by tid,RelRid,RowId,ColId";
                    DataSource.ExecuteNonQuery(strSql);
                }
                ComUtil myCom = new ComUtil();
                // Runs even when isCollectD is false, working on whatever rows tblName already
                // holds for the template.
                Hashtable msg = myCom.Compute("T", uid, cid, gid, tid, tblName);

                if (isCollectC)
                {
                    collectComments(uid, cid, tid, ChildUnit);
                }

                if (isCollectP)
                {
                    if(sysID=="2015"){
                        
                            //汇总批注
                            SolraDex.Stat.Web.MeldaLin.CollectPostil.Collect.collectPostils(uid, cid,tid, ChildUnit);
                            string str="3e1186d8-d2f6-48fe-a826-4405235ed370,ad122233-665e-4b75-95b4-3c9ac8282ab5,8b98d3f9-ced6-4761-80c9-b842054d12c5,ca3a0e83-c1e2-4e8d-8c0f-367dae59df82,f23150c9-06cf-484b-96a3-41b81aa5cc05,d59771ad-919c-4042-b268-59a81c9a5f68";
                            if(str.IndexOf(tid.ToLower())>-1){
                                updateSpecialTemplatesExpDatas(uid, cid, tid, ChildUnit);
                            }
                            SolraDex.Stat.Web.MeldaLin.CollectPostil.Collect.collectTemplatesExpDatas(uid,cid,tid,ChildUnit);
                        }else{
                    //        汇总批注
                            collectPostils(uid, cid, tid, ChildUnit);
                    }
                }

                //汇总附件
                if (isCollectF)
                {
                    collectDatafiles(uid, cid, tid, ChildUnit);
                }
            }

        }

        /// <summary>
        /// 补救历史数据bug
        /// </summary>
        public static void updateSpecialTemplatesExpDatas(string uid, string cid, string tid, string ChildUnit)
        {
            // The table name is built from the task id, so each cid has its own
            // Stat_RptTemplatesExpData table.
            string tablename = "[Stat_RptTemplatesExpData"+cid+"]";
            string sql = "";
            string sql2 = "";
            string val = "";
            string filter = "";
            string SpecialFilter = "";
            string IncludeFilter = "";
            // A null or empty ChildUnit skips the whole method.
            if ((ChildUnit??"") != "")
            {

                // Here ChildUnit is executed as a full query rather than placed in an IN list, and
                // each result row must carry a dmcod column naming a child unit.
                DataTable ChildDT = DataSource.ExecuteQuery(ChildUnit);
                if (ChildDT.Rows.Count > 0)
                {
                    foreach (DataRow childRow in ChildDT.Rows)
                    {
                        sql = "SELECT val FROM " + tablename;
                        // filter is kept separate because the update below reuses it with
                        // IncludeFilter but without SpecialFilter.
                        filter = " WHERE uid='" + childRow["dmcod"] + "' AND tid='" + tid + "' ";
                        // Each listed tid maps to one orderid and one NOT LIKE pattern. A pattern
                        // with N '$' signs excludes values that already contain N or more '$', so
                        // only values with at most N-1 are picked; for this tid that means at most
                        // five, at orderid 8.
                        if("3e1186d8-d2f6-48fe-a826-4405235ed370"==tid.ToLower()){
                            SpecialFilter=" and val NOT LIKE '%$%$%$%$%$%$%' ";
                            IncludeFilter=" AND orderid=8 ";
                        }
                        if("ad122233-665e-4b75-95b4-3c9ac8282ab5"==tid.ToLower()){
                            SpecialFilter=" and val NOT LIKE '%$%$%' ";
                            IncludeFilter=" AND orderid=17 ";
                        }
                        if("8b98d3f9-ced6-4761-80c9-b842054d12c5"==tid.ToLower()){
                            SpecialFilter=" and val NOT LIKE '%$%$%$%' ";
                            IncludeFilter=" AND orderid=27 ";
                        }
                        if("ca3a0e83-c1e2-4e8d-8c0f-367dae59df82"==tid.ToLower()){
                            SpecialFilter=" and val NOT LIKE '%$%$%$%$%' ";
                            IncludeFilter=" AND orderid=30 ";
                        }
                        if("f23150c9-06cf-484b-96a3-41b81aa5cc05"==tid.ToLower()){
                            SpecialFilter=" and val NOT LIKE '%$%$%$%$%' ";
                            IncludeFilter=" AND orderid=32 ";
                        }
                        if("d59771ad-919c-4042-b268-59a81c9a5f68"==tid.ToLower()){
                            SpecialFilter=" and val NOT LIKE '%$%$%$%$%$%$%$%$%' ";
                            IncludeFilter=" AND orderid=35 ";
                        }
                        // The filters are not reset for each child, but tid is the same on every
                        // pass, so every child gets the same pair; a tid outside the list leaves
                        // both filters empty.
                        sql = sql + filter+SpecialFilter+IncludeFilter;
                        // ExecuteScalar takes the val of the first matching row, and concatenating
                        // with "" turns a missing result into an empty string.
                        val = DataSource.ExecuteScalar(sql) + "";
                        // Appending one '$' raises the separator count until the value no longer
                        // passes the NOT LIKE test. For the tid that allows at most two, "a$b$c"
                        // becomes "a$b$c$" and is left alone by later runs.
                        if (val != "")
                        {
                            val = val + "$";
                            // The update uses only filter and IncludeFilter, so every row of that
                            // child, tid and orderid gets the same new value; quotes are doubled
                            // for the SQL literal.
                            sql2 = "update " + tablename + " set val = '" + val.Replace("'", "''") + "'" + filter + IncludeFilter;
                            DataSource.ExecuteNonQuery(sql2);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 汇总要点
        /// </summary>
        public static void collectComments(string uid, string cid, string tid, string ChildUnit)
        {
            // Stays false when the Stat_RptTemplates_Extend lookup throws, because that exception
            // is swallowed.
            bool isAutoOrderByRelRid = false;
            try
            {
                // True when the template has at least one extension row marked both IsSorted and
                // IsComment.
                isAutoOrderByRelRid = Convert.ToInt32( DataSource.ExecuteScalar(string.Format(@"select COUNT(Tid) from dbo.Stat_RptTemplates_Extend WHERE Tid ='{0}' AND IsSorted = 1 AND IsComment = 1", tid))) > 0;
                
            }
            catch (Exception)
	        {
		 
	        }
            //tblname
            string newTableName = "[Stat_RptComment" + cid + "]";
            //filterString
            string filterString1 = " where uid in (" + ChildUnit + ") and tid='" + tid + "' ";
            // filterString1 reads the children's comments, while filterString2 targets the
            // parent's own rows so that numbering continues after them.
            string filterString2 = " where uid ='" + uid + "' and tid='" + tid + "' ";
            //orderString
            string orderString = " order by uid";
            //sql
            string sql = "select tid,relrid,comment from " + newTableName + filterString1 + orderString;
            //datatable
            DataTable dt = DataSource.ExecuteQuery(sql);
            // Children are visited in uid order, so the comments of one child receive consecutive
            // numbers within each relrid.
            foreach (DataRow row in dt.Rows)
            {
                string relid = row["relrid"].ToString();//单位Rowid
                string comment ="" +row["comment"];//批注
                // Fetches the highest rowid the parent already has for this relrid; isnull keeps a
                // NULL rowid from reaching the conversion.
                string strSql = "select top 1 isnull(rowid,0) from " + newTableName + filterString2 + " and relrid ='" + relid + "' order by rowid desc";//查询
                // Each insert below runs before the next lookup, so numbers grow 1, 2, 3 for the
                // same relrid. If no row exists and the scalar comes back null, Convert.ToInt32
                // gives 0 and the first number is 1.
                int i = Convert.ToInt32(DataSource.ExecuteScalar(strSql)) + 1;//查询最大值，加1
                if (isAutoOrderByRelRid)
                {
                    if (comment.IndexOf("\n") > -1)
                    {
                        // With auto ordering, the text before the first newline is replaced by the
                        // new number, so a child's "3\nText" stored at rowid 2 becomes "2\nText".
                        // A comment without a newline keeps its text.
                        comment = i + comment.Substring(comment.IndexOf("\n"));
                    }
                }
                //插入
                strSql = "insert into [Stat_RptComment" + cid + "] (uid,Tid,RelRid,RowId,Comment) " +
                    "values('" + uid + "','" + tid + "','" + relid + "','" + i + "','" + comment.Replace("'", "''") + "')";
                DataSource.ExecuteNonQuery(strSql);
            }

        }
        /// <summary>
        /// 汇总批注
        /// </summary>
        public static void collectPostils(string uid, string cid, string tid, string ChildUnit)
        {
            // Removes the parent's previous postils for this template first, since the rows built
            // below are inserted, not merged.
            string strSql2 = "delete from [Stat_RptPostil" + cid + "] where Uid='" + uid + "' and Tid = '" + tid + "'";
            DataSource.ExecuteNonQuery(strSql2);
            // The this* variables hold the cell being accumulated and the that* variables the cell
            // of the row just read. strVal collects the joined text and thisVal the valTitle of
            // the group's first row.
            int thisRelRid = 0;
            int thisRowId = 0;
            int thisColId = 0;
            int thatRelRid = 0;
            int thatRowId = 0;
            int thatColId = 0;
            string strVal = "";
            string thisVal = "";
            string thatVal = "";
            string tmpStr = "";
            bool isCrossed = false;
            string strRptName="";
            // The parent's report name is prefixed to every combined postil when it is written.
            strRptName=DataSource.ExecuteScalar("select rptname from stat_rptUnits where uid='" + uid + "'").ToString();
            // Joins the children's postils with their unit rows to get each child's rptName as
            // unitName; a NULL valTitle becomes ''.
            string strSql = "select U.Uid as Uid,U.rptName as unitName, Tid,RelRid,rowid,colid,val as postil,isnull(valTitle,'') as valTitle from [Stat_RptPostil" + cid + "] "
                + "P inner join ( select * from stat_rptUnits where uid in (" + ChildUnit + ")) U "
                + "on U.uid=P.uid where tid='" + tid + "'";
            // Sorting by cell makes all children's postils for one RelRid/RowId/ColId consecutive,
            // which the single-pass grouping below relies on.
            strSql = strSql + " order by Tid,RelRid,rowid,colid";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            foreach (DataRow row in dt.Rows)
            {
                thatRelRid = int.Parse(row["relrid"].ToString());
                thatRowId = int.Parse(row["rowid"].ToString());
                thatColId = int.Parse(row["colid"].ToString());
                // All-zero this* values are the start state, so the first row simply adopts its
                // own cell.
                if ((thisRelRid == 0) & (thisRowId == 0) & (thisColId == 0))
                {
                    thisRelRid = thatRelRid;
                    thisRowId = thatRowId;
                    thisColId = thatColId;
                }
                // A row for the same cell as the current group is added to strVal; a different
                // cell flushes the group and starts a new one.
                if ((thisRelRid == thatRelRid) & (thisRowId == thatRowId) & (thisColId == thatColId))
                {
                    //在前有值后加 回车。
                    if (strVal == "")
                    {
                        thatVal = row["postil"].ToString();
                        // When the postil contains '#', the text before the first '#' is replaced,
                        // wherever it occurs, by the child's unit name, so "x#note" from unit A
                        // gives "A#note". An empty prefix just gets the name prepended, and a
                        // postil without '#' becomes "A#note" too.
                        if (!(thatVal.IndexOf("#") == -1))
                        {
                            tmpStr = thatVal.Substring(0, thatVal.IndexOf("#"));
                            strVal = tmpStr == "" ? row["unitName"].ToString() + thatVal : thatVal.Replace(tmpStr, row["unitName"].ToString());
                        }
                        else
                            strVal = row["unitName"].ToString() + "#" + thatVal;
                        // valTitle is taken only from the first postil of a cell, and it is
                        // written only when the combined text counts as crossed.
                        thisVal = row["valTitle"].ToString();
                    }
                    else
                    {
                        thatVal = row["postil"].ToString();
                        if (!(thatVal.IndexOf("#") == -1))
                        {
                            tmpStr = thatVal.Substring(0, thatVal.IndexOf("#"));
                            // Later postils of the same cell are joined with CRLF, each carrying
                            // its own unit-name prefix.
                            strVal = strVal + "\r\n" + thatVal.Replace(tmpStr, row["unitName"].ToString());
                        }
                        else
                            strVal = strVal + "\r\n" + row["unitName"].ToString() + "#" + thatVal;
                    }
                }
                else
                {
                    //插入
                    if (strVal != "")
                    {
                        // Flushes the previous cell by prefixing the whole text with the parent's
                        // report name, e.g. "P#A#note\r\nB#other".
                        strVal=strRptName+"#"+strVal;
                        // A '§' anywhere in the combined text marks it as crossed, and only then
                        // is valTitle inserted with it.
                        if (!(strVal.IndexOf('§') < 0))
                            isCrossed = true;
                        else
                            isCrossed = false;
                        if (isCrossed)
                            strSql = "insert into [Stat_RptPostil" + cid + "] (uid,tid,relrid,rowid,colid,val,valTitle) values('" + uid + "','" + tid + "'," + thisRelRid + "," + thisRowId + "," + thisColId + ",'" + strVal.Replace("'", "''") + "','" + thisVal.Replace("'", "''") + "')";
                        else
                            strSql = "insert into [Stat_RptPostil" + cid + "] (uid,tid,relrid,rowid,colid,val) values('" + uid + "','" + tid + "'," + thisRelRid + "," + thisRowId + "," + thisColId + ",'" + strVal.Replace("'", "''") + "')";
                        // A failing insert inside the loop is caught and its SQL is stored in the
                        // exception's Data, which then goes out of scope, so processing continues
                        // with the next cell.
                        try
                        {
                            DataSource.ExecuteNonQuery(strSql);
                        }
                        catch (Exception exp)
                        {
                            exp.Data["myErr"] = strSql;
                        }
                    }
                    // Starts the new group from the current row, using the same unit-name
                    // substitution as the first-row case.
                    strSql = "";
                    strVal = "";
                    thisRelRid = thatRelRid;
                    thisRowId = thatRowId;
                    thisColId = thatColId;
                    thatVal = row["postil"].ToString();
                    if (!(thatVal.IndexOf("#") == -1))
                    {
                        tmpStr = thatVal.Substring(0, thatVal.IndexOf("#"));
                        strVal = thatVal.Replace(tmpStr, row["unitName"].ToString());
                    }
                    else
                        strVal = row["unitName"].ToString() + "#" + thatVal;
                    thisVal = row["valTitle"].ToString();
                }
            }

            // The last cell is never flushed inside the loop, so it is written here; this insert
            // is not wrapped in try, so its exception propagates to the caller.
            if (strVal != "")
            {
                strVal = strRptName + "#" + strVal;
                if (!(strVal.IndexOf('§') < 0))
                    isCrossed = true;
                else
                    isCrossed = false;
                if (isCrossed)
                    strSql = "insert into [Stat_RptPostil" + cid + "] (uid,tid,relrid,rowid,colid,val,valTitle) values('" + uid + "','" + tid + "'," + thisRelRid + "," + thisRowId + "," + thisColId + ",'" + strVal.Replace("'", "''") + "','" + thisVal.Replace("'", "''") + "')";
                else
                    strSql = "insert into [Stat_RptPostil" + cid + "] (uid,tid,relrid,rowid,colid,val) values('" + uid + "','" + tid + "'," + thisRelRid + "," + thisRowId + "," + thisColId + ",'" + strVal.Replace("'", "''") + "')";
                DataSource.ExecuteNonQuery(strSql);
            }

        }

        /// <summary>
        /// 汇总附件
        /// </summary>
        public static void collectDatafiles(string uid, string cid, string tid, string ChildUnit)
        {
            // Clears the parent's attachments for this template so the copy below does not add to
            // earlier ones.
            string strSql2 = "delete from [Stat_RptDataFile" + cid + "] where Uid='" + uid + "' and Tid = '" + tid + "'";
            DataSource.ExecuteNonQuery(strSql2);

            // Copies each child's file rows under the parent uid and keeps the UnitName column as
            // it is; no content is merged. The ORDER BY only sets the order in which the rows are
            // inserted.
            string strSql = "insert into [Stat_RptDataFile" + cid + "] (uid,UnitName,tid,relrid,RowId, ColId,  FileName, valFile) "
            + " select '" + uid + "', UnitName,tid,relrid,RowId, ColId,  FileName, valFile from [Stat_RptDataFile" + cid + "] where uid in ("
            + ChildUnit + ") and tid='" + tid + "'"
            + " order by uid";
            DataSource.ExecuteNonQuery(strSql);
        }

        #endregion

        #region 获取统计表中用来采集的引用Hiber，备用

        /// <summary>
        /// Returns the name of the hierarchy table that GetUnitSql reads: Stat_RptGrpUnits_Hiber
        /// when Uid has a row there with the DmParentCod fixed in the query, otherwise
        /// Stat_RptUnits_Hiber.
        /// </summary>
        public static string GetHiberName(string Uid)
        {
            string sReturn = "Stat_RptUnits_Hiber"; ;
            string str = "Select * From Stat_RptGrpUnits_Hiber Where dmcod='{0}' and DmParentCod='00000000-0000-0000-0000-000000000000'";

            str = string.Format(str, Uid);

            try
            {
                DataTable dt = DataSource.ExecuteQuery(str);
                if (dt.Rows.Count > 0)
                {
                    sReturn = "Stat_RptGrpUnits_Hiber";
                }
                else
                {
                    sReturn = "Stat_RptUnits_Hiber";
                }
            }
            catch
            {
                // Any query error falls back to Stat_RptUnits_Hiber, the same table as the
                // not-found case.
                sReturn = "Stat_RptUnits_Hiber";
            }

            return sReturn;
        }


        /// <summary>
        /// get unit  sql
        /// </summary>
        public static string GetUnitSql(bool isCollectAllUnit, bool isCollectAllState, string uid, string hiberTable)
        {
            // Returns SQL text, not data. Callers pass it as ChildUnit, where it is placed inside
            // "Uid in (...)" or run on its own, so it must select a single unit-id column.
            string strSql = string.Empty;
                if (isCollectAllUnit)
                {

                    // The all-units branch takes children of uid in hiberTable joined to
                    // Stat_RptUnits with unittype 1. When every state counts, the union of
                    // children with a submit record to uid and children without one covers all
                    // such children.
                    if (isCollectAllState)
                    {
                        strSql = "Select distinct u.Uid From Stat_RptUnits U inner join {0} h on h.dmcod=U.uid " + 
                            "inner join stat_rptUnitSubmit US on US.uid = h.dmcod and US.submitUid='{1}'  " +
                            "Where DmParentCod='{1}' and u.unittype=1 union " +
                            "Select distinct u.Uid From Stat_RptUnits U inner join {0}  h on h.dmcod=U.uid Where h.DmParentCod='{1}' " +
                            "and h.dmcod not in (select distinct uid from stat_RptUnitSubmit us where us.submituid = '{1}')" +
                            "  and u.unittype=1 ";
                        strSql = string.Format(strSql, hiberTable, uid);

                    }
                    else
                    {
                        // Only children whose submit record to uid has State '4' are kept, plus
                        // children with no submit record to uid at all; children submitted in any
                        // other state are left out.
                        strSql = "Select distinct u.Uid From Stat_RptUnits U inner join {0} h on h.dmcod=U.uid " +
                            "inner join stat_rptUnitSubmit US on US.uid = h.dmcod and US.submitUid='{1}' and US.State='{2}'  " +
                            "Where DmParentCod='{1}' and u.unittype=1 union " +
                            "Select distinct u.Uid From Stat_RptUnits U inner join {0}  h on h.dmcod=U.uid Where h.DmParentCod='{1}' " +
                            "and h.dmcod not in (select distinct uid from stat_RptUnitSubmit us where us.submituid = '{1}')" +
                            "  and u.unittype=1 ";
                        // hiberTable fills {0}, uid fills {1} and the state fills {2}; uid appears
                        // several times in the text, and each occurrence gets the same value.
                        strSql = string.Format(strSql, hiberTable, uid, "4");

                    }
                }
                else
                {
                    // This branch selects dmcod directly from hiberTable with DmParentLev=1 and no
                    // Stat_RptUnits join, so the unittype filter does not apply and the column is
                    // named dmcod rather than Uid.
                    if (isCollectAllState)
                    {
                        strSql = "select distinct  dmcod From {0}  h inner join " +
                            "stat_rptUnitSubmit US on US.uid = h.dmcod and US.submitUid='{1}'  Where DmParentCod='{1}' and DmParentLev=1 union " +
                            "select  distinct dmcod  From {0} Where DmParentCod='{1}' and DmParentLev=1 " +
                            "and dmcod not in (select distinct uid from stat_RptUnitSubmit us where us.submituid = '{1}')";
                        strSql = string.Format(strSql, hiberTable, uid);

                    }
                    else
                    {
                        // Same state rule as in the all-units case: State '4' or no submit record
                        // at all. UNION also removes duplicate ids from the result.
                        strSql = "select distinct  dmcod From {0}  h inner join " +
                            "stat_rptUnitSubmit US on US.uid = h.dmcod and US.submitUid='{1}' and Us.State='{2}'  Where DmParentCod='{1}' and DmParentLev=1 union " +
                            "select  distinct dmcod  From {0} Where DmParentCod='{1}' and DmParentLev=1 " +
                            "and dmcod not in (select distinct uid from stat_RptUnitSubmit us where us.submituid = '{1}')";
                        strSql = string.Format(strSql, hiberTable, uid, "4");

                    }
                }
            // Every combination of the two flags assigns strSql, so the initial empty string is
            // never what is returned.
            return strSql;
        }

        #endregion
    }
}
