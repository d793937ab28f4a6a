/*
 * Records the move-out of one or more persons for a web request. Execute splits the
 * comma-separated persons list. For each person it first copies posted form fields into two
 * configured tables through DoSaveAction and DoSave, then runs one of two stored procedures chosen
 * by the aim parameter and files the person under the procedure's first returned value. DoSave
 * builds one delete-plus-insert SQL batch from field definitions that GetFields reads from
 * s_FieldsDefine. After the loop the collected lists go into the form context under "result", and
 * DoObbevik is called for the A01 and a01_node_move tables.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using System.Collections;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Log;

namespace SolraDex.GBXXGL.Web.Controller
{
    class personMoveOutAction : Action
    {
        //日志
        private static IevLog ezlogger = LogManage.getLogger(typeof(personMoveOutAction));

       public personMoveOutAction()
       {

       }

       /// <summary>
       /// Writes "result" into form.Ctx and returns the "success" forward. It returns "error" only
       /// when persons is empty. An exception inside the per-person loop is rethrown, so no result
       /// is stored and DoObbevik is not reached.
       /// </summary>
       public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
       {
           // Missing request values become empty strings, so the checks below compare against ""
           // rather than null.
           string persons =request["persons"]??"";
           string Movenodeid = request["Movenodeid"] ?? ""; 
           string aim = request["aim"] ?? "";

           string tableinfo1 = QueryWebCommon.GetContextValue(form, request, "Table1");
           string tableinfo2 = QueryWebCommon.GetContextValue(form, request, "Table2");
           string fieldsinfo1 = QueryWebCommon.GetContextValue(form, request, "Fields1");
           string fieldsinfo2 = QueryWebCommon.GetContextValue(form, request, "Fields2");
           string A3004 = QueryWebCommon.GetContextValue(form, request, "A3004");
           // If the session has no USER_ID entry, ToString on null throws before any work is done.
           string UserID = HttpContext.Current.Session["USER_ID"].ToString();
           string userip = HttpContext.Current.Request.UserHostAddress;
           string normails = "";
           string abnormals = "";
           string abnormal = "";
           DataTable dt = null;
           // 部门代码
           string nodeid = UserRight.GetNodeId();
          
           // With an empty persons value nothing is saved and no stored procedure runs.
           if (persons == "")
           {

               return mapping.FindForward("error");
           }
           
           
               
               // Persons is already known to be non-empty here because of the return above, so
               // this block always runs.
               if ((persons??"")!="")
               {
                   // Split keeps empty entries, so "a,,b" also processes an empty name.
                   string[] name = persons.Split(',');
                   try
                   {
                       for (int i = 0; i < name.Length; i++)
                       {

                           // Single quotes are stripped from the name, which then becomes the A00
                           // value that DoSave writes into both tables.
                           DoSaveAction(request, fieldsinfo1, tableinfo1, name[i].ToString().Replace("'", ""));
                           DoSaveAction(request, fieldsinfo2, tableinfo2, name[i].ToString().Replace("'", ""));

                           //判断是视内调出还是试外调出
                           if (aim == "shinei")
                           {
                               //sp将Person在a01_node_move表中的状态改为1(未审核),State为2(视内),梳理sql
                               string rid=request["Rid"]??"";
                               // This branch passes Movenodeid as the new node and the request's
                               // Rid, while the other branch passes a fixed GUID constant and a
                               // description.
                               SqlParameter[] paras ={
                                 new SqlParameter("@person",name[i]),
                                 new SqlParameter("@time",A3004),
                                 new SqlParameter("@op_user_id",UserID),
                                 new SqlParameter("@op_old",nodeid),
                                 new SqlParameter("@op_new",Movenodeid),
                                 new SqlParameter("@userip",userip), 
                                 new SqlParameter("@nodeid",nodeid),
                                 new SqlParameter("@rid",rid)

                                              };
                        dt = DataSource.ExecuteQuery("GBXXGL_JYCZ_shineidiaochu", paras, 10000);


                           }
                           //试外调出
                           else
                           {
                               //sp将Person在a01_node_move表中的状态改为1(未审核),State为3(试外),调出地为‘’,梳理sql
                               string guidnew = "00000000-0000-0000-0000-000000000000";
                               string desc = request["buchong"] ?? ""; 
                               // The description comes from the "buchong" request value, and
                               // @op_new gets the constant above instead of Movenodeid.
                               SqlParameter[] paras ={
                                 new SqlParameter("@person",name[i]),
                                 new SqlParameter("@time",A3004),
                                 new SqlParameter("@op_user_id",UserID),
                                 new SqlParameter("@op_old",nodeid),
                                 new SqlParameter("@op_new",guidnew),
                                 new SqlParameter("@userip",userip), 
                                 new SqlParameter("@nodeid",nodeid),
                                 new SqlParameter("@desc",desc)

                                              };
                        dt = DataSource.ExecuteQuery("GBXXGL_JYCZ_shiwaidiaochu", paras, 10000);

                           }
                           // Only the first cell of the first row is read, and an empty result set
                           // throws here. For example, a returned "1" adds the person's name to
                           // abnormals, while any other value such as "x" adds "x," to normails.
                           if (dt.Rows[0][0].ToString() !="1")
                           {
                               normails = normails + dt.Rows[0][0].ToString() + ",";

                           }
                           else
                           {
                               abnormals = abnormals + name[i] + ",";
                           }

                          


                       }
                   }
                   catch (Exception ex)
                   {
                       abnormal = ex.ToString();
                       // After rethrowing, the abnormal text set just above never reaches the
                       // result string.
                       throw ex;
                   }
                   // The format is abnormals$normails$abnormal, each list ending in a comma. For
                   // example, "p1,$x,$" means p1 returned 1 and the other person returned x.
                   string toajax =abnormals+"$"+normails+"$"+abnormal;
                   form.Ctx.Put("result", toajax);
               }

               try
               {
                   // The whole persons string is passed once for each table named in datass, and
                   // each entry in tt pairs with those tables in the same order.
                   string[] tm = new string[] { persons.Replace("'", ""), persons.Replace("'", "") };
                   string datass = "A01,a01_node_move";
                   SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] tt = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)3, (SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes)1 };
                   ObbevikCommon.DoObbevik(tm, datass, null, tt, "人员调出:" + datass);

               }
               catch (Exception)
               {
                   // A failure here replaces the earlier result with "false" but still forwards to
                   // "success".
                   form.Ctx.Put("result", "false");
                   return mapping.FindForward("success");
               }
           

           return mapping.FindForward("success");
       }

       /// <summary>
       /// Returns false when A01_node_move already holds a row for this A00 with Node_Src equal to
       /// nodeid and state '1', and true when the count is 0. A00 is placed into the SQL without
       /// quotes, unlike nodeid.
       /// </summary>
       public bool isExitA01_NodeMove(string A00,string nodeid)
       {
           string sql = "select Count(*) from A01_node_move where Node_Src='"+nodeid+"' and state='1' and A00="+A00;
           int count=0;
           count=int.Parse(DataSource.ExecuteScalar(sql).ToString());
           if (count>0)
               return false;
            return true;
       }

       /// <summary>
       /// Turns a '|'-separated list of control names into a Hashtable of posted values keyed by
       /// control name, plus a "Table" entry. DoSave is called only when at least one value is
       /// non-blank, and its return value is ignored here.
       /// </summary>
       public void DoSaveAction(HttpRequest request, string fields, string table,string A00)
       {

           //控件名集合
           string[] controls = fields.Split('|');
           Hashtable ht = new Hashtable(controls.Length + 1);
           ht.Add("Table", table);
           for (int i = 0; i < controls.Length; i++)
           {
               // "_hidden" controls are not keys themselves; their values are read through the
               // base control name below. A bare "_" is skipped as a separator.
               if (controls[i].IndexOf("_hidden") != -1 || controls[i] == "_")
                   continue;
               // An empty posted A00 is left out, so DoSave later fills A00 from its parameter.
               if (controls[i].ToString() == "A00" && (request.Form[controls[i]] ?? "") == "")
                   continue;
               // The posted "name_hidden" value takes priority over "name". Hashtable.Add throws
               // if the same control name appears twice in fields.
               ht.Add(controls[i],(request.Form[controls[i]+"_hidden"] == null ? request.Form[controls[i]] : request.Form[controls[i]+"_hidden"]) ?? "");
           }
           //判断是否有数据修改，有就写库
           bool isHaveData = false;
           foreach (DictionaryEntry o in ht)
           {
               // The "Table" entry does not count as data, so a request with all fields blank
               // writes nothing.
               if (o.Value.ToString().Trim() != "" && o.Key.ToString().ToLower() != "table")
               {
                   isHaveData = true;
                   break;
               }
           }
           if (isHaveData == true)
           {
                DoSave(ht,A00);
           }
       }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="ht">参数列表（包含所有模板控制的ID，保存时取TEXT）</param>
        /// <returns>保存记录EMP_ID的集合</returns>
       public string[] DoSave(Hashtable ht, string A00)
       {
           string[] result = new string[2];
           result[0] = A00;
           string sqlfC = string.Empty; //Fields
           string sqlfV = string.Empty; //Values
           string sqlfUDC = string.Empty; //Update
           string ID = "1";
           bool CMax = true;
           string sqlwhere = string.Empty;
           //获取所有字段
           DataTable dtFields = GetFields(ht["Table"].ToString());
           DataRow[] dr = new DataRow[] { };
           foreach (string fc in ht.Keys)
           {
               if (fc != "Table")
               {
                   CMax = true;
                   sqlwhere = "FldCod='" + fc.Replace("'", "''") + "'";
                   dr = dtFields.Select(sqlwhere);
                   if (dr.Length == 0)
                   {
                       continue;
                   }
                   DataRow drFC = dr[0];
                   // A field is quoted unless it has type R or D, or its value is empty. Any empty
                   // value is written as null instead. For example, type C "ab" gives '[X],' and
                   // "'ab',", while type D "" gives '[Y],' and "null,".
                   if (drFC["FldTyp"].ToString().ToUpper() == "R" || drFC["FldTyp"].ToString().ToUpper() == "D")
                   {
                       CMax = false;
                   }
                   if (drFC["FldTyp"].ToString().ToUpper() == "C")
                   {
                       CMax = true;
                   }
                   if (drFC["FldTyp"].ToString().ToUpper() == "G")
                   {
                       CMax = true;
                   }
                   if (ht[fc].ToString() == string.Empty)
                   {
                       CMax = false;
                   }
                   string sqlF = "[" + fc + "]";
                   // The bracketed-name check keeps a column from being listed twice.
                   if (sqlfC.IndexOf(sqlF) == -1)
                   {
                       sqlfC = sqlfC + "[" + fc + "],";
                       sqlfUDC = sqlfUDC + "[" + fc + "]=";
                       if (CMax)
                       {
                           if (drFC["FldTyp"].ToString().ToUpper() == "G")
                           {
                               // CMax is false for empty values, so this branch always sees a
                               // non-empty value and quotes it.
                               sqlfV += ht[fc].ToString() == string.Empty ? "null" : "'" + ht[fc].ToString().Replace("'", "''") + "',";
                               sqlfUDC += ht[fc].ToString() == string.Empty ? "null" : "'" + ht[fc].ToString().Replace("'", "''") + "',";
                           }
                           else
                           {
                               sqlfV = sqlfV + "'" + ht[fc].ToString().Replace("'", "''") + "',";
                               sqlfUDC = sqlfUDC + "'" + ht[fc].ToString().Replace("'", "''") + "',";
                           }
                       }
                       else
                       {
                           sqlfV += (ht[fc].ToString() == string.Empty ? "null" : "'" + ht[fc].ToString().Replace("'", "''") + "'") + ",";
                           sqlfUDC += (ht[fc].ToString() == string.Empty ? "null" : "'" + ht[fc].ToString().Replace("'", "''") + "'") + ",";
                       }
                   }
               }
           }
           //判断是否存在ID字段
           sqlwhere = "FldCod='ID'";
           bool HasID = dtFields.Select(sqlwhere).Length != 0;
           //判断是否存在RecordID字段
           sqlwhere = "FldCod='RecordID'";
           bool HasRecordID = dtFields.Select(sqlwhere).Length != 0;
           //判断是否存在主键字段
           sqlwhere = "IsPrim=1 and FldCod<>'ID' and FldCod<>'RecordID'";
           dr = dtFields.Select(sqlwhere);
           // Only the first primary key other than ID or RecordID is considered. When no value for
           // it was posted and the table has no ID or RecordID, it is added here: a new GUID for
           // type C, or the A00 parameter when the column is A00.
           if (dr.Length != 0)
           {
               DataRow drprm = dr[0]; //“FldCod”是主键表的主键
               //读取主键的值
               if (ht[drprm["FldCod"].ToString()] != null)
               {
                   result[0] = ht[drprm["FldCod"].ToString()].ToString();
               }
               else if (HasID || HasRecordID)
               {
               }
               else
               {
                   string sqlF = "[" + drprm["FldCod"] + "]";
                   if (sqlfC.IndexOf(sqlF) == -1)
                   {
                       sqlfC = sqlfC + "[" + drprm["FldCod"] + "],";
                       sqlfUDC = sqlfUDC + "[" + drprm["FldCod"] + "]= ";
                       if (drprm["FldTyp"].ToString() == "C")
                       {
                           result[0] = Guid.NewGuid().ToString();
                           sqlfV = sqlfV + "'" + result[0] + "',";
                           sqlfUDC = sqlfUDC + "'" + result[0] + "',";
                       }

                       if (drprm["FldCod"].ToString() == "A00")
                       {
                           sqlfV = sqlfV + "'" + A00 + "',";
                           sqlfUDC = sqlfUDC + "'" + A00 + "',";
                       }
                   }
               }
           }
           sqlwhere = "FldCod='A00'";
           if (dtFields.Select(sqlwhere).Length != 0)
           {
               // This is a substring test, so any column already listed whose name contains A00
               // also counts as present.
               if (sqlfC.IndexOf("A00") == -1)
               {
                   sqlfC += "[A00],";
                   sqlfV = sqlfV + "'" + A00 + "',";
               }
           }
           if (HasRecordID)
           {
               sqlfC += "[RecordID],";
               // Each save gets a fresh RecordID GUID, which is returned in result[1].
               result[1] = Guid.NewGuid().ToString();
               sqlfV = sqlfV + "'" + result[1] + "',";
           }
           // ID is appended last and without a trailing comma because its value is added unquoted
           // at the very end of the value list.
           if (HasID)
           {
               sqlfC += "[ID]";
               sqlwhere = "IsPrim=1";
               string orderstr = "FldCod ASC";
               // The key used to scope the ID is the alphabetically first primary-key field. If no
               // field has IsPrim=1, indexing [0] throws.
               string sID = dtFields.Select(sqlwhere, orderstr)[0]["FldCod"].ToString();
               //Table中“该实体xxx编号”对一个“SQL语句”
               string sqlID = string.Empty;
               if (sID == "A00")
               {
                   sqlID = "select max([ID])+1 from " + ht["Table"] + " where " + sID + "='" + A00 + "'";
               }
               else
               {
                   sqlID = "select max([ID])+1 from " + ht["Table"] + " where " + sID + "='" + ht[sID].ToString().Replace("'", "''") + "'";
               }
               object ods = DataSource.ExecuteScalar(sqlID);
               // MAX over no matching rows gives DBNull, whose text is empty, so the first row
               // gets ID 1. With existing IDs 1 and 2 for the same key, the next ID is 3.
               ID = ods.ToString() == string.Empty ? "1" : ods.ToString();
               sqlfV = sqlfV + ID;
           }
           sqlfC = sqlfC.TrimEnd(',');
           sqlfV = sqlfV.TrimEnd(',');
           if (sqlfC == string.Empty || sqlfV == string.Empty)
               throw new Exception("至少应该包含一个字段!");
           string sqldel = ""; ;
           // Only tables without RecordID and without ID have this person's existing rows (by A00)
           // deleted before the insert. Otherwise "1<>1" deletes nothing and every save adds a new
           // row.
           if (!HasRecordID && !HasID)
           {
               sqldel = "or A00='" + A00 + "'";
           }
           string sqlstr = "delete from {0} where 1<>1  {3} ";
           sqlstr = sqlstr + " INSERT INTO {0} ({1}) VALUES ({2})";
           // The placeholders are {0} for the table, {1} for the columns, {2} for the values and
           // {3} for the optional delete clause. The delete and the insert run together as one
           // batch.
           sqlstr = string.Format(sqlstr, ht["Table"], sqlfC, sqlfV, sqldel);

           //执行SQL，插入数据
          DataSource.ExecuteNonQuery(sqlstr);
          return result;
           
       }

        /// <summary>
        /// 获取表的字段定义列表
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>字段定义Table</returns>
       public DataTable GetFields(string tableName)
       {
           string sqlstr = "select * from s_FieldsDefine where TblCod=@TblCod";
           DataTable tb = DataSource.ExecuteQueryDs(sqlstr, new MySql.Data.MySqlClient.MySqlParameter[] { new MySql.Data.MySqlClient.MySqlParameter("@TblCod", tableName) }).Tables[0];
           return tb;
       }


    }

}
