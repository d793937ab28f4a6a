/*
 * Moves each selected person into the current department and then sends the affected tables to
 * DoObbevik. For every comma-separated A00 that has a state=1 row in A01_node_move, it picks a
 * target record id (an earlier one or a new Guid) and runs GBXXGL_PersonNodeMoveIn. It then
 * rewrites A30/A29 through personMoveOutAction.DoSaveAction, updates A01, A02, BJJA16 and
 * A02_function, runs SynA01/SynA02, and logs the move. The loop builds two strings for the later
 * DoObbevik calls: newids and node_r_relationship. A failure inside the loop stops at that person
 * and stores its message as "info". Failures in the DoObbevik phase are swallowed, and every path
 * forwards to "success".
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Log;
using System.Web.Security;
using System.Data.SqlClient;
using System.Data;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class PersonMoveInAction : Action
    {

        public PersonMoveInAction()
        {

        }

        /// <summary>
        /// The request must carry A00 (comma-separated person ids), glcs and gbsf; glcs and gbsf
        /// are handed to the procedure as JB01 and JB03.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
        {
            string A00 = request["A00"] ?? "";
            // Quotes are stripped because each id is later spliced into SQL text; a value of
            // "p1,p2" yields two persons after the split below.
            A00 = A00.Replace("'", "");
            string glcs = request["glcs"] ?? "";
            string gbsf = request["gbsf"] ?? "";
            //获取表单查询信息
            string tableinfo1 = QueryWebCommon.GetContextValue(form, request, "Table1");
            string tableinfo2 = QueryWebCommon.GetContextValue(form, request, "Table2");
            string fieldsinfo1 = QueryWebCommon.GetContextValue(form, request, "Fields1");
            string fieldsinfo2 = QueryWebCommon.GetContextValue(form, request, "Fields2");
            // A2907 ends up in BJJA1602, rsgxszdw in A0157B and A02_function.A0201B, and ndtjdw in
            // BJXA0119.
            string A2907 = request["A2907"] ?? "";
            string RSGXSZDW = request["rsgxszdw"] ?? "";
            string NDTJDW = request["ndtjdw"] ?? "";
            string[] names = A00.Split(',');
            //原本部门
            string nodeid_src = ""; 
            //调往部门
            string nodeid_des="";
            // Holds the "src,des" pair read for the current person; nodeid_src and nodeid_des keep
            // the last processed person's values after the loop, and the post-loop a01_node_r step
            // pairs every id with that nodeid_des.
            string nodeid_combinde = "";
            // Comma-joined target record ids, one per person actually moved; sent as a single
            // element to the second DoObbevik pass.
            string newids = "";

            //更新统计
            string sql_zsytj = "";

            // Comma-joined "A00=nodeid" pairs of extra a01_node_r links found for the moved
            // persons.
            string node_r_relationship = "";
            try
            {
                for (int i = 0; i < names.Length; i++)
                {
                    string sql = "select cast(node_src as varchar(36))+','+cast(node_des as varchar(36)) from A01_node_move where A00='{0}' and state=1";
                    // With no state=1 row the scalar converts to "", the split has one element,
                    // and the person is skipped without error; for "aaa,bbb" the source becomes
                    // aaa and the destination bbb.
                    nodeid_combinde = Convert.ToString(DataSource.ExecuteScalar(string.Format(sql, names[i].ToString())));
                    if (nodeid_combinde.Split(',').Length > 1)
                    {
                        nodeid_src = nodeid_combinde.Split(',')[0].ToString();
                        nodeid_des = nodeid_combinde.Split(',')[1].ToString();

                        //判断是否调入过此机构
                        string newid = Convert.ToString(DataSource.ExecuteScalar(
                            "select top 1 b.a00 from A01_Node_History b inner join " 
                            + "(  select distinct  a00  from A01_Node_History where a00_history ='"+names[i].ToString()+"' ) a on a.a00 =b.a00 " 
                            + " and b.a00=b.a00_history and node_history ='"+nodeid_des+"'"));

                        Guid Newguid=Guid.NewGuid();
                        // An a00 already on record at the destination in this person's history is
                        // reused as the target; only when none is found is a fresh Guid used.
                        newid = newid == "" ? Newguid.ToString() : newid;
                        newids = newids=="" ? newid : newids+"," + newid ;


                        // Each new Guid(...) throws on a malformed id, which jumps to the outer
                        // catch and leaves the remaining persons unprocessed.
                        SqlParameter[] paras ={
                                              new SqlParameter("@A00",new Guid(names[i].ToString())),
                                              new SqlParameter("@NewA00",new Guid(newid)),
                                              new SqlParameter("@NodeID_Src",new Guid(nodeid_src)),
                                              new SqlParameter("@NodeID_Des",new Guid(nodeid_des)),
                                              new SqlParameter("@JB01",glcs),
                                              new SqlParameter("@JB03",gbsf)
                                              };
                        DataSource.ExecuteNonQuery("GBXXGL_PersonNodeMoveIn", paras);
                        //查找A01_R中上级机构是否是转入部门
                        try
                        {

                            // Reads the nodes this person is linked to in a01_node_r other than
                            // the source node; the empty catch lets the move go on if this lookup
                            // fails.
                            string sql1 ="select nodeid from a01_node_r where a00='"+new Guid(names[i].ToString())+"' and nodeid <>'"+new Guid(nodeid_src)+"'";
                      System.Data.DataTable dt =   DataSource.ExecuteQuery(sql1);
                      if (dt.Rows.Count > 0)
                      {
                          foreach (DataRow row in dt.Rows)
                          {
                              node_r_relationship = node_r_relationship == "" ? names[i].ToString() + "=" + row["nodeid"].ToString() : node_r_relationship + ","
                                  + names[i].ToString() + "=" + row["nodeid"].ToString();
                          }
                      }
                        }
                        catch
                        {
                        }
                     
                        // A30 and A29 rows of the target record are deleted before the two
                        // DoSaveAction calls write the form sections for newid.
                        personMoveOutAction moveout = new personMoveOutAction();
                        string sqlA30 = " delete from A30 where A00 = '{0}' ";
                        sqlA30 = string.Format(sqlA30, newid);
                        DataSource.ExecuteNonQuery(sqlA30);

                        string sqlA29 = " delete from A29 where A00 = '{0}' ";
                        sqlA29 = string.Format(sqlA29, newid);
                        DataSource.ExecuteNonQuery(sqlA29);


                        moveout.DoSaveAction(request, fieldsinfo1, tableinfo1, newid.Replace("'", ""));
                        moveout.DoSaveAction(request, fieldsinfo2, tableinfo2, newid.Replace("'", ""));

                        // Writes rsgxszdw and ndtjdw onto the target record and clears BJXA0157C;
                        // quotes are doubled to keep the literals intact.
                        string sql_No = "update A01 set A0157B = '{0}',BJXA0157C='', BJXA0119 = '{1}' where A00 = '{2}' ";
                        sql_No = string.Format(sql_No, RSGXSZDW.Replace("'", "''"), NDTJDW.Replace("'", "''"), newid);
                        DataSource.ExecuteNonQuery(sql_No);

                        //更新结算部门统计结构
                         sql_zsytj =
                            "update A02 set A0255='0' where  A00 = '{0}' \r\n" +
                            "                                              update A01 set BJXA0109='2' where  A00 = '{0}' and  BJXA0109='1'\r\n" +
                            "                                                ";
                        // These two updates use the original id (names[i]), not newid; BJXA0109 is
                        // changed to '2' only where it is currently '1'.
                        sql_zsytj = string.Format(sql_zsytj, names[i].ToString());
                        DataSource.ExecuteNonQuery(sql_zsytj);

                        // Sets BJJA1602 on the single BJJA16 row of this person with the highest
                        // bjja1601; the same statement is repeated for newid further down.
                        string sql_zslb =
                         "UPDATE  BJJA16\r\n" +
                         "                                               SET     BJJA1602 = '{1}'\r\n" +
                         "                                               WHERE   RecordID IN ( SELECT TOP 1\r\n" +
                         "                                                                                RecordID\r\n" +
                         "                                                                      FROM      BJJA16\r\n" +
                         "                                                                      WHERE     a00 = '{0}'\r\n" +
                         "                                                                      ORDER BY  bjja1601 DESC )";
                        sql_zslb = string.Format(sql_zslb, names[i].ToString(), A2907.Replace("'", "''"));
                        DataSource.ExecuteNonQuery(sql_zslb);


                        //同步干部表
                        string sqlA01tbm = " exec SynA01 @A00='{0}' ";
                        // SynA01 and SynA02 run on newid after its A01 fields have been updated.
                        sqlA01tbm = string.Format(sqlA01tbm, newid);
                        DataSource.ExecuteNonQuery(sqlA01tbm);

                        //同步信息集

                        string sql01 = " exec SynA02 @A00='{0}' ";
                        sql01 = string.Format(sql01, newid);
                        DataSource.ExecuteNonQuery(sql01);

                        //工改 技术职务

                        string sql18 = "Insert into A02_function(A00,RecordId,A0201B) values('{0}',newid(),'{1}')";
                        // Inserts a new A02_function row on every move, with a server-generated
                        // RecordId, so moving the same person twice adds two rows.
                        sql18 = string.Format(sql18, newid, RSGXSZDW.Replace("'", "''"));
                        DataSource.ExecuteNonQuery(sql18);

                        string sql_zslb_copy =
                        "UPDATE  BJJA16\r\n" +
                        "                                               SET     BJJA1602 = '{1}'\r\n" +
                        "                                               WHERE   RecordID IN ( SELECT TOP 1\r\n" +
                        "                                                                                RecordID\r\n" +
                        "                                                                      FROM      BJJA16\r\n" +
                        "                                                                      WHERE     a00 = '{0}'\r\n" +
                        "                                                                      ORDER BY  bjja1601 DESC )";
                        sql_zslb_copy = string.Format(sql_zslb_copy, newid, A2907.Replace("'", "''"));
                        DataSource.ExecuteNonQuery(sql_zslb_copy);

                        
                    //调入日志
                        string PersonNameID = Convert.ToString(DataSource.ExecuteScalar(
                           "select a0101 from a01 where a00='" + names[i].ToString() + "' "
                           ));
                        // The log entry records source and destination node plus the name read
                        // from the original A01 row.
                        ezlogger.DataModify(nodeid_src, nodeid_des, "a01_node_r调入", DataOpType.UPDATE, PersonNameID);
                    }


                }
            }
            catch(Exception ex)
            {
                // The forward is "success" here too; only "info" tells the caller something
                // failed. Persons already processed keep their changes, since nothing in this
                // method undoes them.
                form.Ctx.Put("info", ex.Message);
                return mapping.FindForward("success");
            }


            // "success" is stored only when every person went through the loop.
            form.Ctx.Put("info", "success");
            try
            {
                //obbevik:转入
                string oldtbl = "a01,a01_node_history,a01_node_move,a01_node_r,a01_node_r,a01_infoset_modify_r";
                string[] arroldtbl = oldtbl.Split(',');
                for (int i = 0; i < arroldtbl.Length; i++)
                {
                    // The whole A00 list is passed as one string element, including persons the
                    // loop skipped.
                    string[] incode = new string[] { A00.Replace("'", "") };
                   if (i == 4)
                   {
                       string codepersons = "";
                       string[] persondepart_a = A00.Replace("'", "").Split(',');
                       for (int j = 0; j < persondepart_a.Length; j++)
                       {
                           // For A00 "p1,p2" and destination D this builds "p1=D,p2=D".
                           codepersons = codepersons == "" ? persondepart_a[j] + "=" + nodeid_des : codepersons + "," + persondepart_a[j] + "=" + nodeid_des;

                       }
                       incode = new string[] { codepersons };
                   }
                    string zistype = "3";// 修改
                    if (i == 3 || i == 5)
                    {
                        if (i ==3)
                        {
                            incode = new string[]{node_r_relationship};
                        }
                        zistype = "5"; //新增
                    }
                    // Enum.Parse accepts the numeric string, so zistype selects the HandleTypes
                    // member with that underlying value.
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handle = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)Enum.Parse(typeof(SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes), zistype) };
                    ObbevikCommon.DoObbevik(incode, arroldtbl[i].ToString(), null, handle, "人员调入:" + arroldtbl[i].ToString());

                }

                //OBBEVIK:转出
                string tbl = "";
                // Collects the distinct table codes registered for the system id in the query
                // whose info set group is A or E.
                string sqlselect = "select distinct a.tblcod, c.grpcod from s_fieldsdefine a left join  S_FieldDefine_SysID b " +
                                   " on a.id = b.S_FieldDefineID left join s_infsetdefine c on c.tblcod = a.tblcod " +
                                   " where  b.systemid = '1011' and (c.grpcod = 'A' or c.grpcod = 'E') " +
                                   " order by a.tblcod";
                System.Data.DataTable dtselect = DataSource.ExecuteQuery(sqlselect);
                if (dtselect.Rows.Count > 0)
                {
                    for (int i = 0; i < dtselect.Rows.Count; i++)
                    {
                        DataRow row = dtselect.Rows[i];

                        tbl = tbl == "" ? row["tblcod"].ToString() : tbl + "," + row["tblcod"].ToString();  
                    }
                    
                }
                // Link and history tables are always appended after the configured tables.
                tbl += ",a01_node_r,a01_jb01_r,a01_jb03_r,a01_infoset_modify_r,a01_node_move,a01_node_history";

                string[] arrtbl = tbl.Split(',');
                for (int i = 0; i < arrtbl.Length; i++)
                {
                    // Every table receives newids as one element; tables that IsSingleTable
                    // reports as multi-record get type "9" instead of "1".
                    string[] incode = new string[] { newids};
                    string zistype = "1";
                    if (!IsSingleTable(arrtbl[i].ToString()))
                    {
                        zistype = "9"; //清空按A00
                    }
                    
                    
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handle = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)Enum.Parse(typeof(SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes), zistype) };
                    ObbevikCommon.DoObbevik(incode, arrtbl[i].ToString(), null, handle, "人员调入:" + arrtbl[i].ToString());

                }


            }
            catch (Exception)
            {
                // The result is already "success" at this point, so a failure during syncing is
                // not reported.
                return mapping.FindForward("success");
            }


            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns true unless s_InfsetDefine has a row for the table whose first column converts
        /// to false; a table with no definition row counts as single-record. The query runs twice,
        /// the second time only to read that first value.
        /// </summary>
        public bool IsSingleTable(string tablename)
        {
            bool issinglerecord = true;
            string sql1 = "select issinglerecord from s_InfsetDefine where tblcod ='" + tablename + "'";
            System.Data.DataTable dt = DataSource.ExecuteQuery(sql1);
            if (dt.Rows.Count > 0)
            {
                if (Convert.ToBoolean(DataSource.ExecuteScalar(sql1)))
                {
                    issinglerecord = true;
                }
                else
                {
                    issinglerecord = false;
                }            
            }
            return issinglerecord;
        }

        //日志
        private static IevLog ezlogger = LogManage.getLogger(typeof(personMoveOutAction));
    }
}
