/*
 * Builds the SQL text templates and column lists that a RuleBaseClass-derived rule carries, for
 * the one table named by an incoming message. The templates are an insert, an update and a delete
 * statement with {column} placeholders, plus the column order for each and a one-letter type code
 * per column. Either constructor copies the table name, system id, group and operate type from the
 * message and then calls ProduceRuleTable. That method switches on the group and, within most
 * groups, on the lower-cased table name. In most branches the final insert and update rules are
 * the same T-SQL "if exists ... update ... else insert" statement keyed on that table's key
 * columns, so either kind of message applies as an upsert.
 */
using System;
using System.Collections;

namespace SolraDex.DXA.Adapter.JalviRex
{

    /// <summary>
    ///specialized in processing the file from depfile 
    /// </summary>
    public class ImportRuleSpecial : RuleBaseClass
    {
        /// <summary>
        /// Set from the message's OperateType by both constructors and exposed through the
        /// OperateType property.
        /// </summary>
        private EnumCommon.HandleTypes _OperateType;
        /// <summary>
        /// Selects the case that ProduceRuleTable runs; a group value that matches no case leaves
        /// every rule and list as it was before the call.
        /// </summary>
        private EnumCommon.TableOperateTypes _InfoGroupName;
        public EnumCommon.HandleTypes OperateType
        {
            get
            {
                return this._OperateType;
            }
            set
            {
                this._OperateType = value;
            }
        }
        /// <summary>
        /// Setting this after construction does not rebuild the rules, because ProduceRuleTable
        /// reads the value only when it is called.
        /// </summary>
        public EnumCommon.TableOperateTypes InfoGroupName
        {
            get
            {
                return this._InfoGroupName;
            }
            set
            {
                this._InfoGroupName = value;
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info"></param>
        public ImportRuleSpecial(InfoSetEng info)
        {
            // All of these must be assigned before ProduceRuleTable runs, because it reads Tblcod,
            // SystemID and InfoGroupName; the rules are built once, here.
            Tblcod = info.TableName;
            SystemID = info.SystemID;
            this._InfoGroupName = info.InfoGroupName;
            this._OperateType = info.OperateType;
            ProduceRuleTable();
        }


        /// <summary>
        /// Mirrors the InfoSetEng constructor for an IBSMessage: the same four values are copied in
        /// the same order, so both sources yield the same rules for the same table, system id and
        /// group.
        /// </summary>
        public ImportRuleSpecial(IBSMessage ib)
        {
            Tblcod = ib.TableName;
            SystemID = ib.SystemID;
            this._InfoGroupName = ib.InfoGroupName;
            this._OperateType = ib.OperateType;
            ProduceRuleTable();
        }

        /// <summary>
        /// Establish sqlstatement according to the message from depfile
        /// </summary>
        public void ProduceRuleTable()
        {
            // The bracketed name is spliced in only by the Code, CodNode and Hiber cases. A null
            // Tblcod comes back unchanged, and the Code case then throws a NullReferenceException
            // at ToLower.
            string tblName = QuoteTableName(Tblcod);
            // There is no default case, so any other group value leaves InsertRule, UpdateRule,
            // DeleteRule and the sort lists untouched.
            switch (this.InfoGroupName)
            {
                case EnumCommon.TableOperateTypes.Code:
                    //Coderelated
                    ArrayList cdlst = new ArrayList();
                    // The comparison is on the lower-cased name, so "ZB02" also takes this branch;
                    // this table is built without the flag and canmana columns that the other Code
                    // tables get.
                    if (Tblcod.ToLower() == "zb02")
                    {
                        InsertRule = @"insert into " + tblName + @" (dmcod,dmgrp,dmcpt,dmlevcod,dmabr1,dmabr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse) " +
                                     @" values  ({dmcod},{dmgrp},{dmcpt},{dmlevcod},{dmabr1},{dmabr2},{inpabr},{dmhnd},{inpfrq},{yesprv},{attribute},{iscanuse}) ";
                        UpdateRule = @"update " + tblName + @" set dmcod={dmcod},dmgrp={dmgrp},dmcpt={dmcpt},dmlevcod={dmlevcod}," +
                                     @"dmabr1={dmabr1},dmabr2={dmabr2}, inpabr={inpabr},dmhnd={dmhnd},inpfrq={inpfrq},yesprv={yesprv},attribute={attribute},iscanuse={iscanuse} " +
                                     @" where dmcod={dmcod} ";

                        // One upper-cased list feeds all three sort lists, so insert, update and
                        // delete see the columns in the same order as the insert statement's
                        // column list.
                        cdlst = new ArrayList("dmcod,dmgrp,dmcpt,dmlevcod,dmabr1,dmabr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse".ToUpper().Split(','));
                        UpdateSort.AddRange(cdlst);
                        InsertSort.AddRange(cdlst);
                        DeleteSort.AddRange(cdlst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            SortType.Add(UpdateSort[i].ToString(), "C,C,C,C,C,C,C,C,I,B,I,B".Split(',')[i].ToString());
                        }

                        // Rows are identified by dmcod alone here, matching the update's where
                        // clause.
                        DeleteRule = "delete from " + tblName + @" where dmcod={dmcod}";

                        // UpdateRule must still hold the plain update at this point. The result is
                        // " if exists (select * from [zb02] where dmcod={dmcod}) update [zb02] set
                        // ... else insert into [zb02] ...", so an existing code is rewritten and a
                        // new one is added.
                        InsertRule = " if exists (select * from " + tblName + @" where dmcod={dmcod}) " + UpdateRule + " else " + InsertRule;
                        // Both rules now hold the same upsert, so an insert message and an update
                        // message for this table behave alike.
                        UpdateRule = InsertRule;
                    }
                    else
                    {
                        // Any Code table other than zb02 takes this branch, which adds flag and
                        // canmana to every statement and list.
                        InsertRule = @"insert into " + tblName + @" (dmcod,dmgrp,dmcpt,dmlevcod,dmabr1,dmabr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse,flag,canmana) " +
                                     @" values  ({dmcod},{dmgrp},{dmcpt},{dmlevcod},{dmabr1},{dmabr2},{inpabr},{dmhnd},{inpfrq},{yesprv},{attribute},{iscanuse},{flag},{canmana}) ";
                        UpdateRule = @"update " + tblName + @" set dmcod={dmcod},dmgrp={dmgrp},dmcpt={dmcpt},dmlevcod={dmlevcod}," +
                                     @"dmabr1={dmabr1},dmabr2={dmabr2}, inpabr={inpabr},dmhnd={dmhnd},inpfrq={inpfrq},yesprv={yesprv},attribute={attribute},iscanuse={iscanuse},flag={flag},canmana={canmana} " +
                                     @" where dmcod={dmcod} ";

                        cdlst = new ArrayList("dmcod,dmgrp,dmcpt,dmlevcod,dmabr1,dmabr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse,flag,canmana".ToUpper().Split(','));
                        UpdateSort.AddRange(cdlst);
                        InsertSort.AddRange(cdlst);
                        DeleteSort.AddRange(cdlst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // The 14 letters match the 14 columns; the two extra columns FLAG and
                            // CANMANA both get I.
                            SortType.Add(UpdateSort[i].ToString(), "C,C,C,C,C,C,C,C,I,B,I,B,I,I".Split(',')[i].ToString());
                        }

                        DeleteRule = @"delete from " + tblName + @" where dmcod={dmcod}";

                        InsertRule = " if exists (select * from " + tblName + @" where dmcod={dmcod}) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                    }

                    break;
                case EnumCommon.TableOperateTypes.CodNode:
                    //CodeRelatedOrganization
                    InsertRule = @"insert into " + tblName + @" (dmcod,nodeid,dmgrp,dmcpt,dmlevcod,dmabr1,dmabr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse) " +
                                 @" values  ({dmcod},{nodeid},{dmgrp},{dmcpt},{dmlevcod},{dmabr1},{dmabr2},{inpabr},{dmhnd},{inpfrq},{yesprv},{attribute},{iscanuse}) ";
                    // In this group a row is identified by the pair dmcod and nodeid, so the same
                    // code under two nodes is kept as two rows.
                    UpdateRule = @"update " + tblName + @" set dmcod={dmcod},nodeid={nodeid},dmgrp={dmgrp},dmcpt={dmcpt},dmlevcod={dmlevcod}," +
                                 "dmabr1={dmabr1},dmabr2={dmabr2}, inpabr={inpabr},dmhnd={dmhnd},inpfrq={inpfrq},yesprv={yesprv},attribute={attribute},iscanuse={iscanuse} " +
                                 " where dmcod={dmcod} and nodeid={nodeid}";
                    // This delete is replaced further down by a statement with the same two-column
                    // filter, after the sort lists are filled.
                    DeleteRule = "delete from " + tblName + " where dmcod={dmcod} and nodeid={nodeid}";

                    cdlst = new ArrayList("dmcod,nodeid,dmgrp,dmcpt,dmlevcod,dmabr1,dmabr2,inpabr,dmhnd,inpfrq,yesprv,attribute,iscanuse".ToUpper().Split(','));
                    UpdateSort.AddRange(cdlst);
                    InsertSort.AddRange(cdlst);
                    DeleteSort.AddRange(cdlst);

                    for (int i = 0; i < UpdateSort.Count; i++)
                    {
                        // The letters follow the Code mapping, with G for the added NODEID in
                        // second place; 13 letters for 13 columns.
                        SortType.Add(UpdateSort[i].ToString(), "C,G,C,C,C,C,C,C,C,I,B,I,B".Split(',')[i].ToString());
                    }


                    // The existence check uses the same pair as the update's where clause, so an
                    // update never touches a row that the check did not find.
                    InsertRule = " if exists (select * from " + tblName + @" where dmcod={dmcod} and nodeid={nodeid}) " + UpdateRule + " else " + InsertRule;
                    UpdateRule = InsertRule;

                    DeleteRule = " delete from " + tblName + @" where dmcod={dmcod}  and nodeid={nodeid} ";

                    break;
                case EnumCommon.TableOperateTypes.Hiber:

                    //HierarchySet
                    InsertRule = "insert into " + tblName + " (dmcod,dmparentcod,dmparentlev) " +
                        " values  ({dmcod},{dmparentcod},{dmparentlev}) ";
                    // The key is dmcod plus dmparentcod, so a message for an existing code and
                    // parent only rewrites dmparentlev. For example, a new level for the same pair
                    // updates that row in place.
                    UpdateRule = "update " + tblName + " set dmcod={dmcod},dmparentcod={dmparentcod},dmparentlev={dmparentlev} " +
                        " where dmcod={dmcod} and dmparentcod={dmparentcod} ";

                    // Here the type codes are added by name before the sort lists are filled, so
                    // their order does not depend on UpdateSort's contents. DMPARENTLEV gets G and
                    // the two code columns get C.
                    SortType.Add("DMCOD", "C");
                    SortType.Add("DMPARENTCOD", "C");
                    SortType.Add("DMPARENTLEV", "G");

                    cdlst = new ArrayList("dmcod,dmparentcod,dmparentlev".ToUpper().Split(','));
                    UpdateSort.AddRange(cdlst);
                    InsertSort.AddRange(cdlst);
                    DeleteSort.AddRange(cdlst);


                    InsertRule = " if exists (select * from " + tblName + @" where dmcod={dmcod} and dmparentcod={dmparentcod}) " + UpdateRule + " else " + InsertRule;
                    UpdateRule = InsertRule;
                    // This is the only DeleteRule set for this group, and it removes the single
                    // row for that code and parent pair.
                    DeleteRule = " delete from " + tblName + " where dmcod={dmcod} and dmparentcod={dmparentcod} ";

                    break;
                case EnumCommon.TableOperateTypes.R:

                    //relationship
                    ArrayList lstUpDateTable = new ArrayList("a01_node_r,b01_node_r".Split(','));
                    // Membership is tested against the lower-cased table name, so these entries
                    // must be lower case. A name found in none of the four lists gets no rules or
                    // sort entries from this case.
                    ArrayList lstInsertTable = new ArrayList("b01_jb01_r,b01_jb02_r,a01_jb01_r,a01_jb03_r".Split(','));
                    ArrayList lstDeleteTable = new ArrayList("d01_node_r".Split(','));
                    ArrayList lstMsgTable = new ArrayList("s_systemid_b01_r".Split(','));

                    // The returned name is used both as a column name and as a placeholder name in
                    // every branch below, so the message must supply a value under that same name.
                    string strX00 = GetX00(Tblcod);
                    // Only the first branch uses this variable, because there InsertRule and
                    // UpdateRule are each assigned their own upsert instead of one being copied
                    // into the other.
                    string strInsert;

                    #region Define statement
                    if (lstUpDateTable.Contains(Tblcod.ToLower()))
                    {
                        // System 2000 keys these tables on the GetX00 column alone, while other
                        // systems key them on that column plus nodeid. For example, a second
                        // message with the same key value but another nodeid overwrites the row's
                        // nodeid under 2000, but adds a second row otherwise.
                        if (SystemID == 2000)
                        {
                            strInsert = @"insert into " + Tblcod + " (" + strX00 + ",nodeid,pk)" +
                                          @" values  ({" + strX00 + @"},{nodeid},{pk}) ";
                            UpdateRule = @"update " + Tblcod + " set " + strX00 + @"={" + strX00 + @"},nodeid={nodeid},pk={pk} where " +
                                          strX00 + @"={" + strX00 + "}";
                            // This value is replaced by an equivalent delete after the upserts are
                            // built.
                            DeleteRule = @"delete from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"} ";

                            ArrayList lst = new ArrayList((strX00 + ",nodeid,pk").ToUpper().Split(','));
                            UpdateSort.AddRange(lst);
                            InsertSort.AddRange(lst);
                            DeleteSort.AddRange(lst);
                            for (int i = 0; i < UpdateSort.Count; i++)
                            {
                                // The GetX00 column and NODEID get G and PK gets B; the loop
                                // relies on the list holding exactly those three entries.
                                SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,B".Split(',')[i].ToString());
                            }
                            //the primary key of the table updatetable exists whether the table already has a record 
                            // Is updated again, or is added again. Inserting is similar to this.  
                            InsertRule = @" if exists (select * from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"}) " + UpdateRule + @" else " + strInsert;
                            // The right-hand side still reads the plain update from above, because
                            // the assignment happens only after the whole string is built. The
                            // result is the same text that InsertRule received.
                            UpdateRule = @" if exists (select * from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"}) " + UpdateRule + " else " + strInsert;
                            DeleteRule = @" delete from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"}";
                        }
                        else
                        {
                            strInsert = @"insert into " + Tblcod + " (" + strX00 + ",nodeid,pk)" +
                                          @" values  ({" + strX00 + @"},{nodeid},{pk}) ";
                            UpdateRule = @"update " + Tblcod + " set " + strX00 + @"={" + strX00 + @"},nodeid={nodeid},pk={pk} where " +
                                          strX00 + @"={" + strX00 + @"} and nodeid = {nodeid} ";
                            // The delete uses the same two-column key as the update and the
                            // existence checks below.
                            DeleteRule = @"delete from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"} and nodeid={nodeid}";

                            ArrayList lst = new ArrayList((strX00 + ",nodeid,pk").ToUpper().Split(','));
                            UpdateSort.AddRange(lst);
                            InsertSort.AddRange(lst);
                            DeleteSort.AddRange(lst);
                            for (int i = 0; i < UpdateSort.Count; i++)
                            {
                                SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,B".Split(',')[i].ToString());
                            }
                            //the primary key of the table updatetable exists whether the table already has a record 
                            // Is updated again, or is added again. Inserting is similar to this.  
                            InsertRule = @" if exists (select * from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"} and nodeid = {nodeid}) " + UpdateRule + @" else " + strInsert;
                            // As in the 2000 branch, this reads the plain update before replacing
                            // it, so both rules end as the same upsert.
                            UpdateRule = @" if exists (select * from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"} and nodeid = {nodeid}) " + UpdateRule + " else " + strInsert;
                            DeleteRule = @" delete from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"} and nodeid = {nodeid}";
                        }
                    }
                    else if (lstInsertTable.Contains(Tblcod.ToLower()))
                    {
                        // These four tables are keyed on rid, and the GetX00 column is just one
                        // more value written with dmcod and nodeid.
                        InsertRule = @"insert into " + Tblcod + " (rid," + strX00 + ",dmcod,nodeid)" +
                                     @" values  ({rid},{" + strX00 + @"},{dmcod},{nodeid}) ";
                        UpdateRule = @"update " + Tblcod + " set rid={rid}," + strX00 + @"={" + strX00 + @"},dmcod={dmcod},nodeid={nodeid} where rid={rid} ";
                        DeleteRule = "delete from " + Tblcod + " where rid={rid}";

                        ArrayList lst = new ArrayList(("rid," + strX00 + ",dmcod,nodeid").ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // RID, the GetX00 column and NODEID get G and DMCOD gets C.
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,C,G".Split(',')[i].ToString());
                        }

                        // The existence check on rid matches the update's where clause, so this
                        // upsert is keyed purely on rid.
                        InsertRule = " if exists (select * from " + Tblcod + @" where rid={rid}) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;

                    }
                    else if (lstDeleteTable.Contains(Tblcod.ToLower()))
                    {
                        // The update and the existence check key on the GetX00 column alone, while
                        // the delete below needs both that column and nodeid to match. A message
                        // with a new nodeid for an existing key therefore overwrites the stored
                        // nodeid.
                        InsertRule = "insert into " + Tblcod + " (" + strX00 + ",nodeid)" +
                                     " values  ({" + strX00 + @"},{nodeid}) ";
                        UpdateRule = "update " + Tblcod + " set " + strX00 + @"={" + strX00 + @"},nodeid={nodeid} where " +
                                     strX00 + @"={" + strX00 + "} ";
                        DeleteRule = "delete from " + Tblcod + " where " + strX00 + @"={" + strX00 + @"} and nodeid={nodeid}";

                        ArrayList lst = new ArrayList((strX00 + ",nodeid").ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);

                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // Both entries get G, and the letter count matches the two columns.
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G".Split(',')[i].ToString());
                        }


                        InsertRule = " if exists (select * from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"}) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                    }
                    else if (lstMsgTable.Contains(Tblcod.ToLower()))
                    {
                        // Rows are identified by the GetX00 column, nodeid and systemid together,
                        // so the same key under two systems is kept as two rows.
                        InsertRule = "insert into " + Tblcod + " (rid," + strX00 + ",nodeid,systemid)" +
                                     " values  ({rid},{" + strX00 + @"},{nodeid},{systemid}) ";
                        UpdateRule = @"update " + Tblcod + " set " + strX00 + @"={" + strX00 + @"},nodeid={nodeid},rid={rid},systemid={systemid} where " +
                                     strX00 + @"={" + strX00 + @"} and nodeid = {nodeid} and systemid={systemid} ";
                        DeleteRule = "delete from " + Tblcod + " where " + strX00 + @"={" + strX00 + @"} and nodeid={nodeid} and systemid={systemid}";

                        ArrayList lst = new ArrayList((strX00 + ",nodeid,rid,systemid").ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G,I".Split(',')[i].ToString());
                        }

                        // The existence check uses all three key columns, matching the update and
                        // delete filters.
                        InsertRule = " if exists (select * from " + Tblcod + @" where " + strX00 + @"={" + strX00 + @"} and nodeid={nodeid} and systemid={systemid} ) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                    }
                    #endregion
                    break;
                // Each supported table is named explicitly and compared in lower case; any other
                // name in this group gets no rules from this case.
                case EnumCommon.TableOperateTypes.OtherTableType:
                    //Business 
                    #region Define statement
                    if (Tblcod.ToLower() == "a01_infoset_modify_r")
                    {
                        // Keyed on rid; the row links an a00 value, a node and an input template
                        // with a rightvalue.
                        InsertRule = @"insert into " + Tblcod + " (rid,a00,nodeid,inputtemplateid,rightvalue)" +
                                     @" values  ({rid},{a00},{nodeid},{inputtemplateid},{rightvalue}) ";
                        UpdateRule = @"update " + Tblcod + " set rid={rid},a00={a00},nodeid={nodeid},inputtemplateid={inputtemplateid},rightvalue={rightvalue} where rid={rid} ";

                        ArrayList lst = new ArrayList("rid,a00,nodeid,inputtemplateid,rightvalue".ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G,G,I".Split(',')[i].ToString());
                        }

                        InsertRule = @" if exists (select * from " + Tblcod + " where rid={rid}) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                        DeleteRule = @" delete from " + Tblcod + "  where rid={rid} ";
                    }
                    else if (Tblcod.ToLower() == "b01_infoset_modify_r")
                    {
                        // Same shape and letters as a01_infoset_modify_r, with b00 in place of
                        // a00.
                        InsertRule = @"insert into " + Tblcod + " (rid,b00,nodeid,inputtemplateid,rightvalue)" +
                                     @" values  ({rid},{b00},{nodeid},{inputtemplateid},{rightvalue}) ";
                        UpdateRule = @"update " + Tblcod + " set rid={rid},b00={b00},nodeid={nodeid},inputtemplateid={inputtemplateid},rightvalue={rightvalue} where rid={rid} ";

                        ArrayList lst = new ArrayList("rid,b00,nodeid,inputtemplateid,rightvalue".ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G,G,I".Split(',')[i].ToString());
                        }

                        InsertRule = @" if exists (select * from " + Tblcod + " where rid={rid}) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                        DeleteRule = @" delete from " + Tblcod + "  where rid={rid}";
                    }
                    else if (Tblcod.ToLower() == "a01_node_move")
                    {
                        // desc is bracketed in the column lists because DESC is a T-SQL keyword.
                        // The placeholder stays {desc} and the sort entry stays DESC.
                        InsertRule = @"insert into " + Tblcod + " (rid,a00,node_src,node_des,state,[desc],starttime,endtime)" +
                                     @" values  ({rid},{a00},{node_src},{node_des},{state},{desc},{starttime},{endtime}) ";
                        UpdateRule = @"update " + Tblcod + " set rid={rid},a00={a00},node_src={node_src},node_des={node_des},state={state},[desc]={desc},starttime={starttime},endtime={endtime} where rid={rid} ";

                        ArrayList lst = new ArrayList("rid,a00,node_src,node_des,state,desc,starttime,endtime".ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // STATE gets I, DESC gets C, STARTTIME and ENDTIME get T, and the four
                            // id-like columns get G.
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G,G,I,C,T,T".Split(',')[i].ToString());
                        }

                        InsertRule = @" if exists (select * from " + Tblcod + " where rid={rid}) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                        DeleteRule = @" delete from " + Tblcod + "  where rid={rid}";
                    }
                    else if (Tblcod.ToLower() == "a01_node_history")
                    {
                        // This table is keyed on id rather than rid, in the existence check, the
                        // update and the delete alike.
                        InsertRule = @"insert into " + Tblcod + " (id,a00,a00_history,node_history)" +
                                     @" values  ({id},{a00},{a00_history},{node_history}) ";
                        UpdateRule = @"update " + Tblcod + " set id={id},a00={a00},a00_history={a00_history},node_history={node_history} where id={id} ";

                        ArrayList lst = new ArrayList("id,a00,a00_history,node_history".ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G,G".Split(',')[i].ToString());
                        }

                        InsertRule = @" if exists (select * from " + Tblcod + " where id={id}) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                        DeleteRule = @" delete from " + Tblcod + "  where id={id}";
                    }
                    else if (Tblcod.ToLower() == "d01_b01_r")
                    {
                        // The update, the existence check and the delete key on the pair d00 and
                        // b00, not on rid. A message with a new rid for an existing pair therefore
                        // overwrites that row's rid instead of adding a row.
                        InsertRule = @"insert into " + Tblcod + " (rid,d00,b00)" +
                                     @" values  ({rid},{d00},{b00}) ";
                        UpdateRule = @"update " + Tblcod + " set rid={rid},d00={d00},b00={b00} where d00={d00} and b00={b00} ";

                        ArrayList lst = new ArrayList("rid,d00,b00".ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G".Split(',')[i].ToString());
                        }

                        InsertRule = @" if exists (select * from " + Tblcod + @" where d00={d00} and b00={b00}) " + UpdateRule + @" else " + InsertRule;
                        UpdateRule = InsertRule;
                        DeleteRule = @" delete from " + Tblcod + @"  where d00={d00} and b00={b00}";
                    }
                    else if (Tblcod.ToLower() == "t_transferperson")
                    {
                        // The insert and update name the table as T_TransferPerson directly, while
                        // the existence check and delete below use Tblcod. Placeholders here are
                        // mixed case, while the sort list is upper-cased.
                        InsertRule = @"insert into T_TransferPerson (ApplyID,A00,FromOrganDWCode,ToOrganDWCode,ConfirmOrganDWCode,FromNode,ToNode,ConfirmNode,SourceNode,OutReason," +
                                   "FeeTo,ApplyTime,PassedTime,RefuseTime,ReceivedTime,Pass,TransferState,Refuse,ReceivedState,PersonPhone,RefuseReason,NewA00,FromOrganName,ToOrganName,SourceNodePhone,systemID,isNotzis) " +
                           "values ({ApplyID},{A00},{FromOrganDWCode},{ToOrganDWCode},{ConfirmOrganDWCode},{FromNode},{ToNode},{ConfirmNode},{SourceNode},{OutReason},"
                           + "{FeeTo},{ApplyTime},{PassedTime},{RefuseTime},{ReceivedTime},{Pass},{TransferState},{Refuse},{ReceivedState},{PersonPhone},{RefuseReason},{NewA00},{FromOrganName},{ToOrganName},{SourceNodePhone},{systemID},{isNotzis}) ";
                        UpdateRule = "update T_TransferPerson set ApplyID={ApplyID},A00={A00},FromOrganDWCode={FromOrganDWCode},ToOrganDWCode={ToOrganDWCode},ConfirmOrganDWCode={ConfirmOrganDWCode},FromNode={FromNode}," +
                        "ToNode={ToNode},ConfirmNode={ConfirmNode},SourceNode={SourceNode},OutReason={OutReason},FeeTo={FeeTo},ApplyTime={ApplyTime}," +
                        "PassedTime={PassedTime},RefuseTime={RefuseTime},ReceivedTime={ReceivedTime}," +
                        "Pass={Pass},TransferState={TransferState},Refuse={Refuse},ReceivedState={ReceivedState},PersonPhone={PersonPhone},RefuseReason={RefuseReason},NewA00={NewA00}, FromOrganName={FromOrganName},ToOrganName={ToOrganName},SourceNodePhone={SourceNodePhone},systemID={systemID},isNotzis={isNotzis} where ApplyID={ApplyID}";

                        ArrayList lst = new ArrayList("ApplyID,A00,FromOrganDWCode,ToOrganDWCode,ConfirmOrganDWCode,FromNode,ToNode,ConfirmNode,SourceNode,OutReason,FeeTo,ApplyTime,PassedTime,RefuseTime,ReceivedTime,Pass,TransferState,Refuse,ReceivedState,PersonPhone,RefuseReason,NewA00,FromOrganName,ToOrganName,SourceNodePhone,systemID,isNotzis".ToUpper().Split(','));
                        UpdateSort.AddRange(lst);
                        InsertSort.AddRange(lst);
                        DeleteSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // The 27 letters pair in order with the 27 columns. The first nine
                            // columns get G, OUTREASON gets C, FEETO and the four time columns get
                            // T, and PASS through RECEIVEDSTATE get I. NEWA00 gets G, and the
                            // other text columns, including SYSTEMID, get C.
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G,G,G,G,G,G,G,C,T,T,T,T,T,I,I,I,I,C,C,G,C,C,C,C,C".Split(',')[i].ToString());
                        }

                        // The upsert is keyed on ApplyID, which is also the delete key below.
                        InsertRule = @" if exists (select * from " + Tblcod + @" where ApplyID={ApplyID} ) " + UpdateRule + @" else " + InsertRule;
                        UpdateRule = InsertRule;
                        DeleteRule = @" delete from " + Tblcod + @"  where  ApplyID={ApplyID}";

                    }
                    else if (Tblcod.ToLower() == "bjgz01")
                    {
                        // Only the insert and update sort lists are filled in this branch, and no
                        // DeleteRule is set, so any earlier values of DeleteSort and DeleteRule
                        // stay as they were.
                        InsertRule = @" insert into bjgz01(batchid,batchname,begintime,status,nodeid,uploadfile,userid,finashtime) " +
                                     @"values({batchid},{batchname},{begintime},{status},{nodeid},{uploadfile},{userid},{finashtime}) ";
                        UpdateRule = @" update bjgz01 set batchid={batchid},batchname={batchname},begintime={begintime},status={status}," +
                                     @"nodeid={nodeid},uploadfile={uploadfile},userid={userid},finashtime={finashtime} where batchid={batchid} ";
                        ArrayList lst = new ArrayList("batchid,batchname,begintime,status,nodeid,uploadfile,userid,finashtime".ToUpper().Split(','));
                        InsertSort.AddRange(lst);
                        UpdateSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // The letters G,C,T,B,G,M,G,T map in order onto batchid through
                            // finashtime.
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,C,T,B,G,M,G,T".Split(',')[i].ToString());
                        }
                        //the primary key of the table updatetable exists whether the table already
                        //has 
                        //a record 
                        //Is updated again, or is added again. Inserting is similar to this.  
                        InsertRule = @" if exists (select * from " + Tblcod + @" where batchid={batchid} ) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                    }
                    else if (Tblcod.ToLower() == "bjgz02")
                    {
                        // Like bjgz01, this branch fills only the insert and update sort lists and
                        // sets no DeleteRule.
                        InsertRule = @"insert into bjgz02 (recordid,a00,batchid,personfile,status,idea,type,zhixingtime) values ({recordid},{a00},{batchid},{personfile},{status},{idea},{type},{zhixingtime})";

                        UpdateRule = @" update bjgz02 set recordid={recordid},a00={a00},batchid={batchid},personfile={personfile}," +
                                        @"status={status},idea={idea},type={type},zhixingtime={zhixingtime} where recordid={recordid} ";
                        ArrayList lst = new ArrayList("recordid,a00,batchid,personfile,status,idea,type,zhixingtime".ToUpper().Split(','));
                        InsertSort.AddRange(lst);
                        UpdateSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // PERSONFILE gets M, STATUS gets B, IDEA gets C and ZHIXINGTIME gets
                            // T; the id columns and TYPE get G.
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G,M,B,C,G,T".Split(',')[i].ToString());
                        }
                        // Keyed on recordid, which is also the update's where column.
                        InsertRule = @" if exists (select * from " + Tblcod + @" where recordid={recordid} ) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                    }
                    else if (Tblcod.ToLower() == "bjgz03")
                    {
                        // Same pattern as bjgz02: keyed on recordid, with no delete rule or delete
                        // sort list set in this branch.
                        InsertRule = @"insert into bjgz03 (recordid,a00,batchid,promlev,isleader,postlev,persontype) values ({recordid},{a00},{batchid},{promlev},{isleader},{postlev},{persontype})";
                        UpdateRule = @" update bjgz03 set recordid={recordid},a00={a00},batchid={batchid},promlev={promlev}," +
                                       @"isleader={isleader},postlev={postlev},persontype={persontype} where recordid={recordid} ";
                        ArrayList lst = new ArrayList("recordid,a00,batchid,promlev,isleader,postlev,persontype".ToUpper().Split(','));
                        InsertSort.AddRange(lst);
                        UpdateSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // The four descriptive columns get C and the three id columns get G.
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "G,G,G,C,C,C,C".Split(',')[i].ToString());
                        }

                        InsertRule = @" if exists (select * from " + Tblcod + @" where recordid={recordid} ) " + UpdateRule + " else " + InsertRule;
                        UpdateRule = InsertRule;
                    }
                    else if (Tblcod.ToLower() == "z_nodedatatjlog")
                    {
                        // There is no existence check for this table, so every message is written
                        // as a new row.
                        InsertRule = @" insert into z_nodedatatjlog(id,nodeid,unitscount,orgscount,dangweicount,zongzhicount,zhibucount,personscount,zairencount,lituicount,yuanrencount,dangyuangcount,shenqingcount,jianyuancount,tjdate,systemid,systemname,tjconditions) values ({id},{nodeid},{unitscount},{orgscount},{dangweicount},{zongzhicount},{zhibucount},{personscount},{zairencount},{lituicount},{yuanrencount},{dangyuangcount},{shenqingcount},{jianyuancount},{tjdate},{systemid},{systemname},{tjconditions})";

                        UpdateRule = @" UPDATE Z_NodeDataTJLog SET ID = {ID},NodeID = {NodeID, uniqueidentifier,>,UnitsCount = {UnitsCount},OrgsCount = {OrgsCount},DangWeiCount = {DangWeiCount},ZongZhiCount = {ZongZhiCount},ZhiBuCount = {ZhiBuCount},PersonsCount = {PersonsCount},ZaiRenCount = {ZaiRenCount},liTuiCount = {liTuiCount},YuanRenCount = {YuanRenCount},DangYuangCount = {DangYuangCount},ShenQingCount = {ShenQingCount},JianYuanCount = {JianYuanCount},TJDate = {TJDate},SystemID = {SystemID},SystemName = {SystemName},TJConditions = {TJConditions}";

                        ArrayList lst = new ArrayList("id,nodeid,unitscount,orgscount,dangweicount,zongzhicount,zhibucount,personscount,zairencount,lituicount,yuanrencount,dangyuangcount,shenqingcount,jianyuancount,tjdate,systemid,systemname,tjconditions".ToUpper().Split(','));
                        InsertSort.AddRange(lst);
                        UpdateSort.AddRange(lst);
                        for (int i = 0; i < UpdateSort.Count; i++)
                        {
                            // TJDATE gets T, NODEID gets G, SYSTEMNAME and TJCONDITIONS get C, and
                            // the remaining count and id columns get I.
                            SortType.Add(UpdateSort[i].ToString().ToUpper(), "I,G,I,I,I,I,I,I,I,I,I,I,I,I,T,I,C,C".Split(',')[i].ToString());
                        }
                        // The update text built above is replaced here, so both rules end as the
                        // plain insert and an update message also adds a row.
                        UpdateRule = InsertRule;
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// Wraps each dot-separated part of a name in square brackets and doubles any closing
        /// bracket inside it. For example, "dbo.zb02" becomes "[dbo].[zb02]" and "a]b" becomes
        /// "[a]]b]". Null or empty input is returned unchanged.
        /// </summary>
        private static string QuoteTableName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // A part that is empty, as in "x..y", still gets brackets, giving "[x].[].[y]".
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = "[" + parts[i].Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

    }
}
