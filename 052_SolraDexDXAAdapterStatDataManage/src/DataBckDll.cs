/*
 * Restores a zipped XML backup of statistics tables into the database through a MyDataSource.
 * XML2DB unpacks the archive with UnZipFile into a Hashtable of DBTable objects, each keyed by its
 * entry name without ".xml". It then takes the period category from the package, recomputes the
 * period id, checks the node and resolves the top unit. After that it upserts units and each
 * unit's report data through insertUnit, prunes units missing from the package, and rewrites
 * submit, relate, period-link and hierarchy rows. Every upsert is a single "if not exists insert
 * else update" statement built by getSql from insertRow and updateRow. Failures are raised as an
 * Exception whose Data["MyErr"] holds the user-facing text.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using SolraDex.BAP.Util;

namespace SolraDex.DXA.Adapter.StatDataManage
{
    //数据备份的公用类
    public class DataBckCommon
    {
        /// <summary>
        /// 备份xml数据库回数据库
        /// </summary>
        /// <param name="NodeID">结点ID</param>
        /// <param name="SystemID">系统ID</param>
        /// <param name="Cid">期间类别</param>
        /// <param name="Pid">期间ID</param>
        /// <param name="FilePath">待导入文件的路径</param>
        ///<param name="egnoranceNode">是否忽略节点不一致问题</param>
        public void XML2DB(string NodeID, string SystemID, string Cid, string Pid, string FilePath, bool egnoranceNode, bool isObbevik, MyDataSource ds)
        {
            // A single exception instance is the error carrier for the whole method; callers are
            // expected to read Data["MyErr"] (and sometimes Data["MyErrType"]) rather than
            // Message.
            Exception ex1 = new Exception();
            // This flag ends up true only when Stat_Node in the package lacks NodeID and
            // egnoranceNode is set. It then skips the submit-relation rewrite and picks a
            // different way of building period links.
            bool useDefaultTopUid = false;//标示当只取到本结点为自己的结点时，标示为True，为true时并不是导入节点和当前节点不相同而触发的错误！

            #region 1、先判断是不是同一期间的
            // Only a lower-case ".zip" suffix passes this check, so "backup.ZIP" is rejected here.
            if (!FilePath.EndsWith(".zip"))
            {
                ex1.Data["MyErr"] = "解压文件失败,请检查文件是否正确！";
                throw ex1;
            }
            //---------------------------解压---------------------------
            Hashtable ht = null;
            // Every ".zip" occurrence is removed, not only the suffix: "d:\bk\a.zip" gives the
            // folder "d:\bk\a", which is where the XML entries are written.
            string UnZipFilePath = FilePath.Replace(".zip", "");
            try
            {
                // UnZipFile returns null for a missing file instead of throwing, so that case is
                // caught by the null check on ht below, not by this catch.
                ht = UnZipFile(FilePath, UnZipFilePath);
            }
            catch (Exception ex)
            {
                // The inner exception is not rethrown; ex1 goes up instead, and it gets the
                // generic message only when the inner exception carried no MyErr text.
                string mystr = ex.Data["MyErr"] + "";
                if (mystr == "")
                {
                    ex1.Data["MyErr"] = "解压缩文件时产生错误,请检查UnZipFile方法";
                }
                throw ex1;
            }
            #endregion

            #region --备份文件判断（期间）--
            //-------------1、判断期间--------
            if (ht == null || ht["Stat_RptPeriodsCatalog_R"] == null)
            {
                ex1.Data["MyErr"] = "解压文件失败,请检查文件[Stat_RptPeriodsCatalog_R]是否正确！";
                throw ex1;
            }
            DBTable dbtCid = (DBTable)ht["Stat_RptPeriodsCatalog_R"];
            // The category is read from column 1 of the first row, so a package whose period table
            // has no rows throws here instead of reaching a MyErr message.
            string Cidfromfile = dbtCid.dt.Rows[0][1].ToString();
            if (Cid != Cidfromfile)
            {
                // From here on the package's category wins over the caller's. It decides the
                // period id below and the table-name suffix used by insertUnit.
                Cid = Cidfromfile;    //覆盖掉
            }

            // The Pid argument is discarded. The period id is looked up again from NodeID,
            // SystemID and the file's category, and the deletes and period links below use this
            // value.
            Pid = SysCommon.GetPidByCid(NodeID, SystemID, Cid, ds);//覆盖掉
            #endregion
            #region --备份文件判断（结点）--
            //-------------2、判断结点--------
            if (ht["Stat_RptUnits_Periods_R"] == null)
            {
                // Stat_RptUnits_Periods_R is required because both the top-unit fallback and the
                // period-link step read it.
                ex1.Data["MyErr"] = "解压文件失败,请检查文件[Stat_RptUnits_Periods_R]是否正确！";
                throw ex1;
            }
            DBTable dt_Node = (DBTable)ht["Stat_Node"];
            if (dt_Node == null)
            {
                ex1.Data["MyErr"] = "没有备份节点表[Stat_Node]的数据，可能是旧版本的程序，请咨询客服人员升级程序！";
                throw ex1;
            }
            // hasNodeFromXML compares NodeID case-insensitively against the NodeID column of every
            // Stat_Node row.
            DataTable dt = dt_Node.dt;
            //判断当前报表是否属于下级报表
            if (hasNodeFromXML(dt, NodeID))
            {
                useDefaultTopUid = false;
            }
            else if (egnoranceNode)
            {
                useDefaultTopUid = true;
            }
            else
            {
                ex1.Data["MyErr"] = "当前节点与导入节点不一致！是否将导入结点挂到当前结点下？";
                // MyErrType "3" tags this as the node-mismatch question, so a caller can ask the
                // user and call again with egnoranceNode set to true.
                ex1.Data["MyErrType"] = "3";
                throw ex1;
            }

            #endregion
            #region --备份当前单位的TopUnit--
            // The top unit comes from the first cell of Stat_TopUnit when it can be read.
            // Otherwise it is the first unit that is both linked to NodeID in the package's period
            // table and a root row in its hierarchy table.
            string TopUid = "";
            //获取顶级单位
            DBTable dtbTopUnit = (DBTable)ht["Stat_TopUnit"];

            //判断是否有顶级单位表
            if (dtbTopUnit == null)
            {
                //获取单位表
                DBTable dtbRptUnitPeriodR = (DBTable)ht["Stat_RptUnits_Periods_R"];
                DBTable dtbRptUnitHider = (DBTable)ht["Stat_RptUnits_Hiber"];

                //找到该单位所对应的单位虚拟树根
                string szWhere = "nodeid='" + NodeID + "'";
                // Hierarchy rows whose parent code equals this literal are the only candidates for
                // the top unit.
                string szWhere2 = "dmparentcod='00000000-0000-0000-0000-000000000000'";
                DataRow[] dataRows1 = dtbRptUnitPeriodR.dt.Select(szWhere);
                DataRow[] dataRows2 = dtbRptUnitHider.dt.Select(szWhere2);

                // Example: units linked to NodeID are A then B, and root hierarchy rows are B and
                // C, so GetTopUidByDataRow returns B. With two matches, the order of dataRows1
                // decides.
                TopUid = GetTopUidByDataRow(dataRows1, dataRows2);
            }
            //如果顶级单位表能够获取到记录
            else
            {
                try
                {
                    // This path lower-cases the id but the fallback keeps the package's casing;
                    // the hierarchy step compares both sides lower-cased, so either form works
                    // there.
                    TopUid = dtbTopUnit.dt.Rows[0].ItemArray[0].ToString().ToLower();

                }
                catch
                {
                    //获取单位表
                    DBTable dtbRptUnitPeriodR = (DBTable)ht["Stat_RptUnits_Periods_R"];
                    DBTable dtbRptUnitHider = (DBTable)ht["Stat_RptUnits_Hiber"];

                    //找到该单位所对应的单位虚拟树根
                    string szWhere = "nodeid='" + NodeID + "'";
                    string szWhere2 = "dmparentcod='00000000-0000-0000-0000-000000000000'";
                    DataRow[] dataRows1 = dtbRptUnitPeriodR.dt.Select(szWhere);
                    DataRow[] dataRows2 = dtbRptUnitHider.dt.Select(szWhere2);

                    TopUid = GetTopUidByDataRow(dataRows1, dataRows2);
                }
            }


            // An empty result means neither source yielded a top unit, and the import stops before
            // any database write.
            if (TopUid == "")
            {
                ex1.Data["MyErr"] = "没有读取到备份文件中的最上级单位，请检查备份包！";
                throw ex1;
            }
            #endregion
            #region --导入--
            // All unit rows are written before any period, relation or hierarchy rows, and each
            // unit's report tables are refreshed as soon as its row is written.
            DBTable dbtUnit = (DBTable)ht["Stat_RptUnits"];
            string UidStr = "";
            ArrayList UidList = new ArrayList();
            string where;
            string sql;
            //---------1、导入Stat_RptUnits----------
            foreach (DataRow dr in dbtUnit.dt.Rows)
            {
                // Column 0 of Stat_RptUnits is treated as the unit id everywhere below.
                string Uid = dr.ItemArray[0].ToString();
                // The quoted id list is built with a trailing comma, for example "'u1','u2',",
                // which is trimmed later for the IN clause.
                UidStr += "'" + SqlText(Uid) + "',";
                UidList.Add(Uid);

                where = " where uid = '" + SqlText(Uid) + "'";
                // The upsert is keyed on uid alone, so an existing unit has every column
                // overwritten with the package's values.
                sql = getSql(dbtUnit.dt, dr, dbtUnit.tablename, where);
                ds.ExecuteNonQuery(sql);

                // Each unit's report data is replaced right after the unit row is upserted.
                // insertUnit returns any error as text, which stops the import.
                string err = this.insertUnit(ht, dr.ItemArray[0].ToString(), Cid, ds);
                // Nothing in this method undoes the writes already made for earlier units when a
                // later unit fails.
                if (err != "")
                {
                    ex1.Data["MyErr"] = err;
                    throw ex1;
                }
            }

            // Drops the trailing comma. A Stat_RptUnits table with no rows leaves UidStr empty,
            // and Substring(0, -1) then throws.
            UidStr = UidStr.Substring(0, UidStr.Length - 1);
            // Removes units tied to the current period, directly through a period link or as
            // senders to a unit of the period. Units whose ids are in the imported list are kept,
            // so this delete has to run after the upserts above.
            sql = "delete from stat_RptUnits where uid in (select uid from stat_RptUnits_Periods_R where pid='" + SqlText(Pid) + "' union " +
                " select distinct uid from stat_RptUnitSubmit " +
                " where submitUid in (select uid from stat_RptUnits_Periods_R " +
                " where pid='" + SqlText(Pid) + "')) and uid not in (" + UidStr + ")";
            ds.ExecuteNonQuery(sql);

            //======================删除单位间的报送关系======
            //远程同步增量数据权限时，要时所有的级次单位报表关系都进行同步
            if (!useDefaultTopUid && !isObbevik)
            {
                // Submit relations of the imported units are cleared and then rebuilt from the
                // package. Each row is keyed on columns 0, 1 and 5 as Uid, submitUid and Tid.
                sql = "delete from stat_RptUnitSubmit where uid in (" + UidStr + ")";
                ds.ExecuteNonQuery(sql);
                DBTable dbtRptUnitSubmit = (DBTable)ht["Stat_RptUnitSubmit"];
                foreach (DataRow dr in dbtRptUnitSubmit.dt.Rows)
                {
                    where = " where Uid = '" + SqlText(dr.ItemArray[0]) + "' and submitUid = '" + SqlText(dr.ItemArray[1]) +
                        "' and Tid = '" + SqlText(dr.ItemArray[5]) + "'";
                    sql = getSql(dbtRptUnitSubmit.dt, dr, dbtRptUnitSubmit.tablename, where);
                    ds.ExecuteNonQuery(sql);
                }
            }
            //=============================================
            DBTable dbtRptUnitRptRelate = (DBTable)ht["Stat_RptUnitRptRelate"];
            // Relate rows are upserted on columns 0 and 3 as uid and Tid without a prior delete,
            // so relations that exist only in the database remain.
            foreach (DataRow dr in dbtRptUnitRptRelate.dt.Rows)
            {
                where = " where uid = '" + SqlText(dr.ItemArray[0]) + "' and Tid = '" + SqlText(dr.ItemArray[3]) + "'";
                sql = getSql(dbtRptUnitRptRelate.dt, dr, dbtRptUnitRptRelate.tablename, where);
                ds.ExecuteNonQuery(sql);
            }

            //========================================================
            //------------插入Stat_RptUnits_Periods_R表
            string findsql = "";
            string findUid = "";
            // Period links are always written with the recomputed Pid and the current NodeID, not
            // with the pid and node found in the package rows.
            string pidText = SqlText(Pid);
            string nodeText = SqlText(NodeID);
            // In every branch a uid is linked only when no period row for it exists at all. Units
            // that already have one, in any period, are left as they are.
            if (useDefaultTopUid)
            {
                DBTable dbt_UnitHiber = (DBTable)ht["Stat_RptUnits"];
                DBTable dbt_KPeriodR = (DBTable)ht["Stat_RptUnits_Periods_R"];
                //表示RptUnit和RptUnitPeriodR的表循环次数相同，不需要考虑循环嵌套、、
                if (dbt_UnitHiber.dt.Rows.Count == dbt_KPeriodR.dt.Rows.Count)
                {
                    // Column 0 is the uid and column 1 is the package's own pid, which is only
                    // used in the existence test of the generated statement.
                    foreach (DataRow dr in dbt_KPeriodR.dt.Rows)
                    {
                        findUid = SqlText(dr.ItemArray[0]);
                        findsql = "Select * from stat_RptUnits_Periods_R where uid='" + findUid + "'";
                        DataTable findTable = ds.ExecuteQuery(findsql);

                        if (findTable.Rows.Count == 0)
                        {
                            //insert
                            sql = "if(not exists(select * from [Stat_RptUnits_Periods_R] where uid = '" + findUid + "' and pid in( '" + SqlText(dr.ItemArray[1]) + "','" + pidText + "')))  begin " +
                                " insert into [Stat_RptUnits_Periods_R](uid,pid,nodeid) values('" + findUid + "','" + pidText + "','" + nodeText + "') end " +
                                " else " +
                                " begin " +
                                " update [Stat_RptUnits_Periods_R] set uid='" + findUid + "',pid='" + pidText + "',nodeid='" + nodeText + "' where uid = '" + findUid + "' and pid in( '" + SqlText(dr.ItemArray[1]) + "','" + pidText + "')" +
                                " " +
                                " end";
                            ds.ExecuteNonQuery(sql);

                        }


                    }
                }
                else//los than
                {

                    // This branch iterates unit rows, which have no pid column, so the existence
                    // test looks only at the current Pid.
                    foreach (DataRow dr in dbt_UnitHiber.dt.Rows)
                    {
                        findUid = SqlText(dr.ItemArray[0]);
                        findsql = "Select * from stat_RptUnits_Periods_R where uid='" + findUid + "'";
                        DataTable findTable = ds.ExecuteQuery(findsql);
                        if (findTable.Rows.Count == 0)
                        {
                            //insert

                            sql = "if(not exists(select * from [Stat_RptUnits_Periods_R] where uid = '" + findUid + "' and pid in( '" + pidText + "')))  begin " +
                                " insert into [Stat_RptUnits_Periods_R](uid,pid,nodeid) values('" + findUid + "','" + pidText + "','" + nodeText + "') end " +
                                " else " +
                                " begin " +
                                " update [Stat_RptUnits_Periods_R] set uid='" + findUid + "',pid='" + pidText + "',nodeid='" + nodeText + "' where uid = '" + findUid + "' and pid in( '" + pidText + "')" +
                                " " +
                                " end";
                            ds.ExecuteNonQuery(sql);

                        }

                    }


                }


            }
            else
            {
                //这里处理真正的下级单位向上级单位备份的情况
                DBTable dbt_KPeriodR = (DBTable)ht["Stat_RptUnits_Periods_R"];

                // When the package contains the current node, its period rows are walked and each
                // one is linked to the current node in the current period.
                foreach (DataRow dr in dbt_KPeriodR.dt.Rows)
                {
                    findUid = SqlText(dr.ItemArray[0]);
                    findsql = "Select * from stat_RptUnits_Periods_R where uid='" + findUid + "'";
                    DataTable findTable = ds.ExecuteQuery(findsql);
                    if (findTable.Rows.Count == 0)
                    {
                        //insert
                        sql = "if(not exists(select * from [Stat_RptUnits_Periods_R] where uid = '" + findUid + "' and pid in( '" + SqlText(dr.ItemArray[1]) + "','" + pidText + "')))  begin " +
                            " insert into [Stat_RptUnits_Periods_R](uid,pid,nodeid) values('" + findUid + "','" + pidText + "','" + nodeText + "') end " +
                            " else " +
                            " begin " +
                            " update [Stat_RptUnits_Periods_R] set uid='" + findUid + "',pid='" + pidText + "',nodeid='" + nodeText + "' where uid = '" + findUid + "' and pid in( '" + SqlText(dr.ItemArray[1]) + "','" + pidText + "')" +
                            " " +
                            " end";
                        ds.ExecuteNonQuery(sql);
                    }
                }
            }
            //==========================================
            DBTable dbtRptUnitHierber = (DBTable)ht["Stat_RptUnits_Hiber"];
            // Hierarchy rows hold the child code in column 0 and the parent code in column 1.
            foreach (DataRow dr in dbtRptUnitHierber.dt.Rows)
            {
                string uid, dmparentuid;
                uid = dr.ItemArray[0].ToString();
                dmparentuid = dr.ItemArray[1].ToString();
                bool doInsert = false;
                sql = "select * from stat_RptUnits_Hiber where dmcod='" + SqlText(uid) + "' and dmparentcod='" + SqlText(dmparentuid) + "'";
                // Only pairs missing from the database are candidates. Pairs that already exist
                // are never updated, because doInsert stays false for them.
                if (ds.ExecuteQuery(sql).Rows.Count == 0)
                {
                    // A root row is inserted only for the resolved top unit, or for a unit already
                    // linked to the current node. That includes links written by the period step
                    // above.
                    if (dmparentuid == "00000000-0000-0000-0000-000000000000")
                    {
                        if (uid.ToLower() == TopUid.ToLower())
                        {
                            //解决上到下的时候，分公司备份数据默认下来就应该导入，因为是本公司产生的数据
                            doInsert = true;

                        }
                        else
                        {
                            //这部分解决的是，如果是下级往上级数据备份，并且上级数据库中已经添加的是下级的虚拟结点数据，所以
                            //需要判断是不是在当前节点下已经存在该单位的记录，如果有，就表示自己具有权限查看数据，如果没有就不应该进行数据的导入操作
                            sql = "select * from stat_RptUnits_Periods_R where uid = '" + SqlText(uid) + "' and nodeid='" + nodeText + "'";
                            // The lookup matches on uid and node but not on period, so a link in
                            // any period counts.
                            if (ds.ExecuteQuery(sql).Rows.Count != 0)
                            {
                                doInsert = true;

                            }

                        }
                    }
                    else if (dmparentuid.ToLower() == uid.ToLower())//01-个人自己
                    {
                        // Rows where a unit names itself as its parent are not imported.
                        doInsert = false;


                    }
                    else//02-感觉好像是导入父级同时和子级，外面的if体处理导入父级的问题
                    {
                        // Every other missing parent-child pair is imported.
                        doInsert = true;
                    }

                }
                if (doInsert == true)//1-在统计库创建
                {
                    where = " where DmCod = '" + SqlText(uid) + "' and DmParentCod = '" + SqlText(dmparentuid) + "'";
                    // Because the pair was just found missing, the generated statement normally
                    // takes its insert half.
                    sql = getSql(dbtRptUnitHierber.dt, dr, dbtRptUnitHierber.tablename, where);
                    ds.ExecuteNonQuery(sql);

                }

            }
            #endregion
        }
        /// <summary>
        /// 生成SQL语句
        /// </summary>
        /// <param name="table">DataTable</param>
        /// <param name="row">DataRow</param>
        /// <param name="tablename">表名</param>
        /// <param name="whereSql">where子句</param>
        public string getSql(DataTable table, DataRow row, string tablename, string whereSql)
        {
            // Example: table "T", columns a and b, a row holding 1 and x, and where " where uid =
            // 'u1'" produce "if(not exists(select * from [T] where uid = 'u1')) begin insert into
            // [T]([a],[b]) values('1','x') end else begin update [T] set [a]='1',[b]='x' where uid
            // = 'u1' end". whereSql has to be a complete WHERE clause, because it is reused
            // verbatim after the SET list.
            string sql = " if(not exists(select * from " + SqlName(tablename) + " " + whereSql + "))  begin " +
                this.insertRow(table, row, tablename) + " end " +
                " else " +
                " begin " +
                this.updateRow(table, row, tablename) + whereSql + " end";
            return sql;
        }
        private static string SqlText(object value)
        {
            // Doubles single quotes so a value can sit inside a quoted literal, for example
            // "O'Neil" becomes "O''Neil". The same form also works inside DataTable.Select filter
            // strings.
            return value.ToString().Replace("'", "''");
        }

        private static string SqlName(string name)
        {
            // Wraps an identifier in brackets and doubles any closing bracket, for example "a]b"
            // becomes "[a]]b]".
            return "[" + name.Replace("]", "]]") + "]";
        }
        /// <summary>
        /// 插入一条记录的SQL语句
        /// </summary>
        /// <param name="table">DataTable</param>
        /// <param name="row">DataRow</param>
        /// <param name="tablename">表名</param>
        public string insertRow(DataTable table, DataRow row, string tablename)
        {
            // Column names come from each column's Caption and values follow ItemArray order, so
            // the two lists line up one to one.
            string sql = " insert into " + SqlName(tablename) + "(";
            for (int i = 0; i < table.Columns.Count; i++)
            {
                sql += SqlName(table.Columns[i].Caption) + ',';
            }
            sql = sql.TrimEnd(',');
            sql += ") values(";
            for (int j = 0; j < row.ItemArray.Length; j++)
            {
                // Only DBNull becomes SQL null. An empty string is inserted as '', whereas
                // updateRow turns the same empty value into null.
                if (row.ItemArray[j].GetType().Name == "DBNull")
                {
                    sql += "null,";
                }
                else
                {
                    // Both branches quote the value, and an empty value yields '' either way.
                    // Numbers and dates are sent as their ToString text and converted by the
                    // server.
                    if (row.ItemArray[j] + "" != "")
                    {

                        sql += "'" + row.ItemArray[j].ToString().Replace("'", "''") + "',";
                    }
                    else
                    {

                        sql += "'',";
                    }
                }
            }
            // Cuts the last comma of the values list before closing it.
            sql = sql.Substring(0, sql.Length - 1);
            sql += ") ";
            return sql;
        }
        /// <summary>
        /// 更行SQL语句
        /// </summary>
        /// <param name="table">DataTable</param>
        /// <param name="row">DataRow</param>
        /// <param name="tablename">表名</param>
        public string updateRow(DataTable table, DataRow row, string tablename)
        {
            // Every column is assigned, key columns included, and no WHERE is added here; getSql
            // appends it.
            string sql = "update " + SqlName(tablename) + " set ";
            for (int i = 0; i < table.Columns.Count; i++)
            {
                // DBNull.ToString() is empty, so both DBNull and an empty string become "= null".
                if (row.ItemArray[i].ToString() == null || row.ItemArray[i].ToString() == "" || row.ItemArray[i].ToString().Length == 0)
                {
                    sql += SqlName(table.Columns[i].Caption) + "= null ,";
                }
                else
                {
                    sql += SqlName(table.Columns[i].Caption) + "='" + row.ItemArray[i].ToString().Replace("'", "''") + "',";
                }

            }
            sql = sql.Substring(0, sql.Length - 1);
            return sql;
        }
        /// <summary>
        /// 插入与一个报表单位相关的报表记录
        /// </summary>
        /// <param name="table">Hashtable</param>
        /// <param name="uid">单位ID</param>
        /// <param name="cid">期间类型</param>
        /// <returns></returns>
        public string insertUnit(Hashtable table, string uid, string cid, MyDataSource ds)
        {
            // For one uid, its existing rows are deleted from six tables whose names end with the
            // category, for example cid "2" gives "Stat_RptData2". The package's rows for that uid
            // are then upserted. Any exception is turned into its message as the return value, and
            // "" means success.
            try
            {
                //删除数据
                string tempdelsql = "";
                string uidText = SqlText(uid);

                // All six deletes run before the package tables are read. If one of these tables
                // is absent from the package, the cast below gives null, the access throws, and
                // the error text is returned after the deletes have already happened.
                tempdelsql = "delete from " + SqlName("stat_RptCheckInfo" + cid) + " where uid='" + uidText + "'";
                string tempdelsql2 = "delete from " + SqlName("Stat_RptCheckState" + cid) + " where uid='" + uidText + "'";
                string tempdelsql3 = "delete from " + SqlName("Stat_RptComment" + cid) + " where uid='" + uidText + "'";
                string tempdelsql4 = "delete from " + SqlName("Stat_RptData" + cid) + " where uid='" + uidText + "'";
                string tempdelsql5 = "delete from " + SqlName("Stat_RptPostil" + cid) + " where uid='" + uidText + "'";
                string tempdelsql6 = "delete from " + SqlName("Stat_RptFeedbackInfo" + cid) + " where uid='" + uidText + "'";
                ds.ExecuteNonQuery(tempdelsql);
                ds.ExecuteNonQuery(tempdelsql2);
                ds.ExecuteNonQuery(tempdelsql3);
                ds.ExecuteNonQuery(tempdelsql4);
                ds.ExecuteNonQuery(tempdelsql5);
                ds.ExecuteNonQuery(tempdelsql6);

                string where;
                string sql;
                //10、导入Stat_RptCheckInfo + Cid
                DBTable tempDBTable = (DBTable)table["Stat_RptCheckInfo" + cid];
                // Select filters the package table in memory with DataTable expression syntax, so
                // only this unit's rows are written.
                DataRow[] dataRows = tempDBTable.dt.Select("uid = '" + uidText + "'");
                for (int i = 0; i < dataRows.Length; i++)
                {
                    DataRow dr = dataRows[i];
                    where = "where id = '" + SqlText(dr.ItemArray[0]) + "'";
                    sql = getSql(tempDBTable.dt, dr, tempDBTable.tablename, where);
                    ds.ExecuteNonQuery(sql);
                }
                //11、导入Stat_RptCheckState
                tempDBTable = (DBTable)table["Stat_RptCheckState" + cid];
                dataRows = tempDBTable.dt.Select("uid = '" + uidText + "'");
                for (int i = 0; i < dataRows.Length; i++)
                {
                    // CheckState rows are keyed on columns 0 and 1 as uid and tid. Since this
                    // uid's rows were just deleted, a second row with the same key in the package
                    // updates the first one instead of failing.
                    DataRow dr = dataRows[i];
                    where = "where uid = '" + SqlText(dr.ItemArray[0]) + "'" +
                  "and tid = '" + SqlText(dr.ItemArray[1]) + "'";
                    sql = getSql(tempDBTable.dt, dr, tempDBTable.tablename, where);
                    ds.ExecuteNonQuery(sql);
                }
                //12、导入Stat_RptComment
                tempDBTable = (DBTable)table["Stat_RptComment" + cid];
                dataRows = tempDBTable.dt.Select("uid = '" + uidText + "'");
                for (int i = 0; i < dataRows.Length; i++)
                {
                    // Comment rows are keyed on the first four columns: uid, Tid, RelRid and
                    // RowId.
                    DataRow dr = dataRows[i];
                    where = "where uid = '" + SqlText(dr.ItemArray[0]) + "'" +
                            "and Tid = '" + SqlText(dr.ItemArray[1]) + "'" +
                            "and RelRid = '" + SqlText(dr.ItemArray[2]) + "'" +
                            "and RowId = '" + SqlText(dr.ItemArray[3]) + "'";
                    sql = getSql(tempDBTable.dt, dr, tempDBTable.tablename, where);
                    ds.ExecuteNonQuery(sql);
                }
                //13、导入Stat_RptData
                tempDBTable = (DBTable)table["Stat_RptData" + cid];
                dataRows = tempDBTable.dt.Select("uid = '" + uidText + "'");
                for (int i = 0; i < dataRows.Length; i++)
                {
                    // Data rows add column 4, ColId, to the four-column key used for comments, so
                    // each row identifies one cell.
                    DataRow dr = dataRows[i];

                    where = "where uid = '" + SqlText(dr.ItemArray[0]) + "'" +
                   "and Tid = '" + SqlText(dr.ItemArray[1]) + "'" +
                   "and RelRid = '" + SqlText(dr.ItemArray[2]) + "'" +
                   "and RowId = '" + SqlText(dr.ItemArray[3]) + "'" +
                   "and ColId = '" + SqlText(dr.ItemArray[4]) + "'";
                    sql = getSql(tempDBTable.dt, dr, tempDBTable.tablename, where);
                    ds.ExecuteNonQuery(sql);
                }
                //14、导入Stat_RptPostil
                tempDBTable = (DBTable)table["Stat_RptPostil" + cid];
                dataRows = tempDBTable.dt.Select("uid = '" + uidText + "'");
                for (int i = 0; i < dataRows.Length; i++)
                {
                    // Postil rows use the same five-column cell key as data rows.
                    DataRow dr = dataRows[i];
                    where = "where uid = '" + SqlText(dr.ItemArray[0]) + "'" +
                        "and Tid = '" + SqlText(dr.ItemArray[1]) + "'" +
                        "and RelRid = '" + SqlText(dr.ItemArray[2]) + "'" +
                        "and RowId = '" + SqlText(dr.ItemArray[3]) + "'" +
                        "and ColId = '" + SqlText(dr.ItemArray[4]) + "'";
                    sql = getSql(tempDBTable.dt, dr, tempDBTable.tablename, where);
                    ds.ExecuteNonQuery(sql);
                }
                //15、导入Stat_RptFeedbackInfo
                tempDBTable = (DBTable)table["Stat_RptFeedbackInfo" + cid];
                dataRows = tempDBTable.dt.Select("uid = '" + uidText + "'");
                for (int i = 0; i < dataRows.Length; i++)
                {
                    // Feedback rows also use the five-column cell key.
                    DataRow dr = dataRows[i];
                    where = "where uid = '" + SqlText(dr.ItemArray[0]) + "'" +
                        "and Tid = '" + SqlText(dr.ItemArray[1]) + "'" +
                        "and RelRid = '" + SqlText(dr.ItemArray[2]) + "'" +
                        "and RowId = '" + SqlText(dr.ItemArray[3]) + "'" +
                        "and ColId = '" + SqlText(dr.ItemArray[4]) + "'";
                    sql = getSql(tempDBTable.dt, dr, tempDBTable.tablename, where);
                    ds.ExecuteNonQuery(sql);
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed and returned as text, so the caller has to test for a
                // non-empty string.
                return e.Message;

            }
            return "";
        }
        /// <summary>
        /// 解压缩zip文件
        /// </summary>
        /// <param name="ZipFile">带解压的文件</param>
        /// <param name="UnZipFilePath">解压文件存放的路径(默认当前目录)</param>
        public Hashtable UnZipFile(string ZipFile, string UnZipFilePath)
        {
            // A missing archive returns null rather than throwing. Extracted files stay on disk
            // after the method returns.
            if (File.Exists(ZipFile))
            {
                if (!Directory.Exists(UnZipFilePath))
                    Directory.CreateDirectory(UnZipFilePath);

                // Entries are read one after another from a forward-only stream; each entry's
                // bytes are read before the next GetNextEntry call.
                ZipInputStream s = new ZipInputStream(File.OpenRead(ZipFile));

                ZipEntry theEntry;
                Hashtable ht = new Hashtable();
                while ((theEntry = s.GetNextEntry()) != null)
                {

                    // GetFileName drops any folders stored in the entry name, so every file lands
                    // flat in UnZipFilePath. Two entries with the same file name overwrite each
                    // other, and the later one also replaces the earlier one in the Hashtable.
                    string FileName = Path.GetFileName(theEntry.Name);

                    // Directory entries have no file name and are skipped.
                    if (FileName != String.Empty)
                    {
                        string z = UnZipFilePath + "\\" + FileName;
                        FileStream streamWriter = System.IO.File.Create(z);

                        int size = 2048;
                        byte[] data = new byte[2048];
                        // Copies the entry in 2048-byte chunks until Read returns 0, which marks
                        // the end of the current entry.
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }

                        streamWriter.Close();
                        //=============
                        if (System.IO.File.Exists(z))
                        {


                            DataSet ds = new DataSet();

                            // Each file is expected to hold XML with an inline schema. Only its
                            // first table is kept, and a file with no tables makes Tables[0]
                            // throw.
                            ds.ReadXml(z, XmlReadMode.ReadSchema);
                            DataTable dt = ds.Tables[0];
                            DBTable dbt = new DBTable();

                            dbt.dt = dt;
                            // The name without ".xml" is both the Hashtable key and the SQL table
                            // name that getSql later writes to.
                            dbt.tablename = FileName.Replace(".xml", "");
                            ht[FileName.Replace(".xml", "")] = dbt;
                        }
                    }
                }
                s.Close();

                return ht;
            }
            else return null;
        }
        /// <summary>
        /// 获取备份文件的cid
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public string GetCidByXml(string FilePath)
        {


            // Runs the same unpack and period checks as XML2DB, extracting the whole archive just
            // to return the category in column 1 of the first period-catalog row.
            Exception ex1 = new Exception();
            #region 1、先判断是不是同一期间的
            // As in XML2DB, only a lower-case ".zip" suffix passes.
            if (!FilePath.EndsWith(".zip"))
            {
                ex1.Data["MyErr"] = "解压文件失败,请检查文件是否正确！";
                throw ex1;
            }
            //---------------------------解压---------------------------
            Hashtable ht = null;
            string UnZipFilePath = FilePath.Replace(".zip", "");
            try
            {
                ht = UnZipFile(FilePath, UnZipFilePath);
            }
            catch (Exception ex)
            {
                string mystr = ex.Data["MyErr"] + "";
                if (mystr == "")
                {
                    ex1.Data["MyErr"] = "解压缩文件时产生错误,请检查UnZipFile方法";
                }
                throw ex1;
            }
            #endregion

            #region --备份文件判断（期间）--
            //-------------1、判断期间--------
            if (ht == null || ht["Stat_RptPeriodsCatalog_R"] == null)
            {
                ex1.Data["MyErr"] = "解压文件失败,请检查文件[Stat_RptPeriodsCatalog_R]是否正确！";
                throw ex1;
            }
            DBTable dbtCid = (DBTable)ht["Stat_RptPeriodsCatalog_R"];
            // A period table with no rows throws here instead of producing a MyErr message.
            string Cidfromfile = dbtCid.dt.Rows[0][1].ToString();
            #endregion
            return Cidfromfile;
        }
        /// <summary>
        /// 通过数据行取到单位的TopUid
        /// </summary>
        /// <param name="drs1">虚拟节点行的集合</param>
        /// <param name="drs2">单位节点行的集合</param>
        /// <returns></returns>
        public string GetTopUidByDataRow(DataRow[] drs1, DataRow[] drs2)
        {
            //首先将drs1当中的所有行循环
            foreach (DataRow r1 in drs1)
            {
                // Column 0 of each row is the unit id. The outer loop runs over drs1, so the first
                // drs1 row with a match wins.
                string uid = r1.ItemArray[0].ToString();
                //然后将drs2当中的所有行取出来
                foreach (DataRow r2 in drs2)
                {
                    string uid2 = r2.ItemArray[0].ToString();

                    // The ids are compared case-insensitively, but the drs1 value is returned with
                    // its own casing. An empty result means there was no match or one of the
                    // arrays was empty.
                    if (uid.ToLower() == uid2.ToLower())
                        return uid;

                }
            }

            return "";
        }
        /// <summary>
        /// 判断Fromxml是否具有于当前结点相同的虚拟结点节点
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool hasNodeFromXML(DataTable dt, string NodeID)
        {
            // An empty table gives false, which XML2DB treats as a node mismatch.
            bool result = false;
            foreach (DataRow dr in dt.Rows)
            {
                // Needs a NodeID column in the table, and compares lower-cased text so GUID casing
                // does not matter.
                if (NodeID.ToString().ToLower() == dr["NodeID"].ToString().ToLower())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获得备份文件中的的TopUid
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        public string GetTopUid(string FilePath, string NodeID)
        {
            // Resolves the top unit the same way XML2DB does, but it does not check the ".zip"
            // suffix and does not check for a null Hashtable from UnZipFile.
            string TopUid = "";

            //---------------------------解压---------------------------
            Hashtable ht = new Hashtable();
            // Every ".zip" in the path is removed to form the extraction folder, as in XML2DB.
            string UnZipFilePath = FilePath.Replace(".zip", "");
            Exception ex1 = new Exception();
            try
            {
                ht = UnZipFile(FilePath, UnZipFilePath);
                #region --备份当前单位的TopUnit--
                //获取顶级单位
                DBTable dbtTopUnit = (DBTable)ht["Stat_TopUnit"];

                //判断是否有顶级单位表
                if (dbtTopUnit == null)
                {
                    //获取单位表
                    DBTable dbtRptUnitPeriodR = (DBTable)ht["Stat_RptUnits_Periods_R"];
                    DBTable dbtRptUnitHider = (DBTable)ht["Stat_RptUnits_Hiber"];

                    //找到该单位所对应的单位虚拟树根
                    string szWhere = "nodeid='" + NodeID + "'";
                    string szWhere2 = "dmparentcod='00000000-0000-0000-0000-000000000000'";
                    DataRow[] dataRows1 = dbtRptUnitPeriodR.dt.Select(szWhere);
                    DataRow[] dataRows2 = dbtRptUnitHider.dt.Select(szWhere2);

                    TopUid = GetTopUidByDataRow(dataRows1, dataRows2);
                }
                //如果顶级单位表能够获取到记录
                else
                {
                    try
                    {
                        // If Stat_TopUnit has no rows or no cells, the catch below falls back to
                        // matching the period and hierarchy tables.
                        TopUid = dbtTopUnit.dt.Rows[0].ItemArray[0].ToString().ToLower();

                    }
                    catch
                    {
                        //获取单位表
                        DBTable dbtRptUnitPeriodR = (DBTable)ht["Stat_RptUnits_Periods_R"];
                        DBTable dbtRptUnitHider = (DBTable)ht["Stat_RptUnits_Hiber"];

                        //找到该单位所对应的单位虚拟树根
                        string szWhere = "nodeid='" + NodeID + "'";
                        string szWhere2 = "dmparentcod='00000000-0000-0000-0000-000000000000'";
                        DataRow[] dataRows1 = dbtRptUnitPeriodR.dt.Select(szWhere);
                        DataRow[] dataRows2 = dbtRptUnitHider.dt.Select(szWhere2);

                        TopUid = GetTopUidByDataRow(dataRows1, dataRows2);
                    }
                }


                if (TopUid == "")
                {
                    ex1.Data["MyErr"] = "没有读取到备份文件中的最上级单位，请检查备份包！";
                    // This exception carries MyErr text and is caught by the outer handler below.
                    throw ex1;
                }
                #endregion
            }
            catch (Exception ex2)
            {
                string mystr = ex2.Data["MyErr"] + "";
                if (mystr == "")
                {
                    ex1.Data["MyErr"] = "解压缩文件时产生错误,请检查UnZipFile方法";
                }
                // The caught exception itself is rethrown. An exception that already held MyErr
                // keeps it, and other exceptions reach the caller as they are.
                throw ex2;
            }

            return TopUid;
        }

    }
    /// <summary>
    /// DataTable与String的对应表，用于DataBckCommon类
    /// </summary>
    public class DBTable
    {
        /// <summary>
        /// Holds the entry name without ".xml". It serves as the Hashtable key and as the target
        /// table name in getSql.
        /// </summary>
        public string tablename;
        /// <summary>
        /// The first table read from that XML entry. Its column Captions become the column names in
        /// the generated SQL.
        /// </summary>
        public DataTable dt;
    }
}
