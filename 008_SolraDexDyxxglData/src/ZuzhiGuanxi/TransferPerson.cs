using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Data.Common;

namespace SolraDex.Dyxxgl.Data.ZuzhiGuanxi
{
    /// <summary>
    /// 人员转交
    /// </summary>
    public class TransferPerson
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null input returns null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static void NewTransferPerson(string a00, string organ, string neworgan,
            string type, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // INSERT ... SELECT inserts one row per matching a01 row. If no a01 row has this A00,
            // nothing is inserted and no error is raised. The flags '1','1','0','0' (Pass,
            // TransferState, Refuse, ReceivedState) are the pending state that the receive lists
            // filter on. FeeTo and PersonPhone come from each person's c04 and a37 rows with the
            // highest id, and default to '' when there is none. FromNode and ToNode are scalar
            // subqueries, so a unit code with more than one d01_node_r row makes the whole
            // statement fail.
            string sqlNewApply = " insert into T_TransferPerson (ApplyID,A00,"
    + " fromOrganDWCode,ToOrganDWCode, FromNode,ToNode,FeeTo,"
    + " OutReason,    ApplyTime,PassedTime,"
    + "  Pass,TransferState,Refuse,ReceivedState," +
    "  PersonPhone)  "
+ " select newid(),@a00,@organ,@neworgan,"
    + "  (select nodeid from d01_node_r where d00=@organ),"
    + "  (select nodeid from d01_node_r where "
    + "d00=@neworgan),"
    + "  isnull( b.C0411 ,'') " 
    + "  ,@type,"
    + " getdate(),getdate(),"
    + " '1','1','0','0',	"
    + "  isnull( A3707B ,'')  " 
    + "   from a01  left join "
    + " ( select c04.a00,C0411  from c04 "
    + " inner join (   select max(id) as  id ,a00 from c04   "
    + " group by a00   ) c04b  "
    + " on c04b.id=c04.id and c04b.a00=c04.a00  ) "
    + " b on b.a00=a01.a00  "
    + "  left join ( select a37.a00,A3707B  from a37 "
    + " inner join (   select max(id) as  id ,a00 from a37   "
    + " group by a00   ) a37b  "
    + " on a37b.id=a37.id and a37b.a00=a37.a00  ) "
    + " bb on bb.a00=a01.a00  " 
    + "  where a01.a00=@a00  ";

            SqlCommand cmdNewApply = new SqlCommand(sqlNewApply, objConnection, objTransaction);
            // Null arguments are sent as empty strings, so every parameter always carries a value.
            cmdNewApply.Parameters.AddWithValue("@a00", a00 ?? "");
            cmdNewApply.Parameters.AddWithValue("@organ", organ ?? "");
            cmdNewApply.Parameters.AddWithValue("@neworgan", neworgan ?? "");
            cmdNewApply.Parameters.AddWithValue("@type", type ?? "");
            cmdNewApply.ExecuteNonQuery();
        }

        /// <summary>
        /// 为子集机构新增转交记录
        /// </summary>
        /// <param name="olda00">需转交的A00</param>
        /// <param name="a00">子集副本A00</param>
        /// <param name="organ">转出机构</param>
        /// <param name="neworgan">转入机构</param>
        /// <param name="type">转交类型</param>
        public static string NewTransferPerson_obbevik(string olda00, string a00, string organ, string neworgan,
            string type, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // The ApplyID is made here rather than by newid() so it can be returned to the caller
            // and tied to the copy record.
            string applyId = Guid.NewGuid().ToString();
            // Same row shape as NewTransferPerson, but A00 keeps the original person and NewA00
            // holds the copy. The a01 lookup, latest c04 and latest a37 rows all come from the
            // original person (@olda00).
            string sqlNewApply = " insert into T_TransferPerson (ApplyID,A00,NewA00,"
    + " fromOrganDWCode,ToOrganDWCode, FromNode,ToNode,FeeTo,"
    + " OutReason,    ApplyTime,PassedTime,"
    + "  Pass,TransferState,Refuse,ReceivedState," +
    "  PersonPhone)  "
+ " select @applyId,@olda00,@a00,@organ,@neworgan,"
    + "  (select nodeid from d01_node_r where d00=@organ),"
    + "  (select nodeid from d01_node_r where "
    + "d00=@neworgan),"
    + "  isnull( b.C0411 ,'') " 
    + "  ,@type,"
    + " getdate(),getdate(),"
    + " '1','1','0','0',	"
    + "  isnull( A3707B ,'')  " 
    + "   from a01  left join "
    + " ( select c04.a00,C0411  from c04 "
    + " inner join (   select max(id) as  id ,a00 from c04   "
    + " group by a00   ) c04b  on c04b.id=c04.id and c04b.a00=c04.a00  ) "
    + " b on b.a00=a01.a00  "
    + "  left join ( select a37.a00,A3707B  from a37 "
    + " inner join (   select max(id) as  id ,a00 from a37   "
    + " group by a00   ) a37b  "
    + " on a37b.id=a37.id and a37b.a00=a37.a00  ) "
    + " bb on bb.a00=a01.a00  " 
    + "  where a01.a00=@olda00  ";
            SqlCommand cmdNewApply = new SqlCommand(sqlNewApply, objConnection, objTransaction);
            cmdNewApply.Parameters.AddWithValue("@applyId", applyId);
            cmdNewApply.Parameters.AddWithValue("@olda00", olda00 ?? "");
            cmdNewApply.Parameters.AddWithValue("@a00", a00 ?? "");
            cmdNewApply.Parameters.AddWithValue("@organ", organ ?? "");
            cmdNewApply.Parameters.AddWithValue("@neworgan", neworgan ?? "");
            cmdNewApply.Parameters.AddWithValue("@type", type ?? "");
            cmdNewApply.ExecuteNonQuery();
            return applyId;
        }

        /// <summary>
        /// Marks the transfer as accepted and also resets TransferState to '1' and Refuse to '0'.
        /// The row then leaves every list that requires ReceivedState='0'.
        /// </summary>
        public static bool ReceiveA00_kqx(string applyid,
            string neworgan,
            SqlConnection objConnection,
            SqlTransaction objTransaction)
        {
            // DateTime.Now.Date drops the time of day, so ReceivedTime always lands at midnight.
            // The date is passed as a typed parameter.
            string re = " update T_TransferPerson set ReceivedState='1',"
                + "TransferState='1',"
                + "Refuse='0',"
                + "ReceivedTime=@ReceivedTime  where "
                + "ApplyID=@applyid";

            // Any exception becomes false. Committing or rolling back objTransaction stays with
            // the caller.
            try
            {
                SqlCommand cmdReceiveA0 = new SqlCommand(re, objConnection, objTransaction);
                cmdReceiveA0.Parameters.AddWithValue("@ReceivedTime", System.DateTime.Now.Date);
                cmdReceiveA0.Parameters.AddWithValue("@applyid", applyid ?? "");
                cmdReceiveA0.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
 

        }
        /// <summary>
        /// 批量接收申请
        /// </summary>
        /// <returns></returns>
        
        public static bool ReceiveA00(string applyid,
            string neworgan,
            SqlConnection objConnection,
            SqlTransaction objTransaction)
        {
            // Changes only ReceivedState and ReceivedTime. TransferState and Refuse keep whatever
            // values they had.
            string re = " update T_TransferPerson set ReceivedState='1',"
                + "ReceivedTime=@ReceivedTime  where "
                + "ApplyID=@applyid";

            try
            {
                SqlCommand cmdReceiveA0 = new SqlCommand(re, objConnection, objTransaction);
                cmdReceiveA0.Parameters.AddWithValue("@ReceivedTime", System.DateTime.Now.Date);
                cmdReceiveA0.Parameters.AddWithValue("@applyid", applyid ?? "");
                cmdReceiveA0.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }


        }

        /// <summary>
        /// 批量退回申请
        /// </summary>
        /// <returns></returns>
        public static bool BackA00s(string applyID, string RefuseReason,
            SqlConnection objConnection,
            SqlTransaction objTransaction)
        {
            // TransferState='2' and Refuse='1' with ReceivedState still '0' is exactly the state
            // that GetBackA00s lists for the sending unit. RefuseTime is stored as a date with no
            // time, like ReceivedTime.
            string re = " update T_TransferPerson set TransferState='2' ,Refuse='1' ,RefuseReason=@RefuseReason , "
                    +" RefuseTime=@RefuseTime  where "
                    + "ApplyID=@applyID";

            try
            {
                SqlCommand cmdReceiveA0 = new SqlCommand(re, objConnection, objTransaction);
                cmdReceiveA0.Parameters.AddWithValue("@RefuseReason", RefuseReason ?? "");
                cmdReceiveA0.Parameters.AddWithValue("@RefuseTime", System.DateTime.Now.Date);
                cmdReceiveA0.Parameters.AddWithValue("@applyID", applyID ?? "");
                cmdReceiveA0.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 批量取消申请
        /// </summary>
        /// <returns></returns>
        public static bool ReturnA00s(string applyID,
            SqlConnection objConnection,
            SqlTransaction objTransaction)
        {
            // ReceivedState='2' removes the row from GetBackA00s and from every receive list,
            // since all of them require ReceivedState='0'. No time stamp is written for this step.
            string re = " update T_TransferPerson set Pass='1' ,TransferState='2' ,Refuse='1' , ReceivedState='2'   where "
                    + "ApplyID=@applyID";

            try
            {
                SqlCommand cmdReceiveA0 = new SqlCommand(re, objConnection, objTransaction);
                cmdReceiveA0.Parameters.AddWithValue("@applyID", applyID ?? "");
                cmdReceiveA0.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 得到人员的详细信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetPersonDetails(string[] ids)
        {
            // Builds a quoted, comma-separated IN list. For example {"a", " ", "b"} gives 'a','b'.
            // A null array or a null element throws before any query runs.
            string a00 = "";
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i].Trim() != "")
                {
                    a00 = a00 + "'" + EscapeSql(ids[i].ToString()) + "',";
                }
            }

            if (a00.Length > 0)
            {
                // Strips the trailing comma left by the loop. The check always holds when the
                // string is not empty.
                if (a00.LastIndexOf(',') == (a00.Length - 1))
                {
                    a00 = a00.Substring(0, a00.Length - 1);
                }
            }

            // When every id is blank there is no valid IN list, so null is returned instead of a
            // table.
            if (a00.Trim() == "" || a00.Trim() == null)
                return null;
            // People whose BJXA0111 is 'P3' are left out even when their id is passed. c0411 comes
            // from the latest c04 row only.
            string re = " select a01.A00 as A00,a0101 as A0101, "
            + " gb22611.dmcpt as A0104, gb3304.dmcpt as A0117, "
            + " CONVERT(varchar(10) , A0107, 20) as A0107, "
            + "A01_Function.BJJA08_BJJA0801_Closed  as BJJA0801, "
            + "A01_Function.BJJA08_BJJA0830_Closed as BJJA0830, "
            + " CONVERT(varchar(10) ,b.c0411, 20) as c0411 "
            + " from a01 "
            + " left join A01_Function on a01.A00 = A01_Function.A00 "
            //查找最近一次是否有简历记录
            + "  left join "
            + "  ( select c04.a00,C0411  from c04 "
            + "  inner join (     select max(id) as  id ,a00 from c04   "
            + "  group by a00   ) c04b  "
            + "  on c04b.id=c04.id and c04b.a00=c04.a00  ) "
            + "  b on b.a00=a01.a00  "

            //字典表
            + "	 left join gb22611 on a01.a0104=gb22611.dmcod  "
            + "  left join gb3304 on a01.a0117=gb3304.dmcod"
            + " where a01.BJXA0111 <> 'P3' and a01.a00 in (" + a00 + ")";

            return DataSource.ExecuteQuery(re);

        }
        /// <summary>
        /// 得到可以收的人
        /// </summary>
        /// <returns></returns>

        public static DataTable GetReceiveA00s(string nodeid)
        {
            // The A00 column carries the ApplyID, not the person id, so selections made from this
            // list are transfer ids. People are matched on NewA00, so rows whose NewA00 was never
            // set do not appear. nodeid is turned into unit codes through d01_node_r. Rows with
            // IsNotObbevik='1' are excluded here and are listed by GetReceiveA00sForKqx instead.
            string re = " select T_TransferPerson.applyid as A00,a0101 as A0101, "
            + " gb22611.dmcpt as A0104, gb3304.dmcpt as A0117, "
            + " CONVERT(varchar(10) , A0107, 20) as A0107, "
            + " A01_Function.BJJA08_BJJA0801_Closed  as BJJA0801, "
            + " A01_Function.BJJA08_BJJA0830_Closed as BJJA0830, "
            + " p.dmcpt as p_dmcpt,toOrg.dmcpt as toOrgName,"
            +@" ToOrganDWCode,ZB60B.DmCpt OutReason ,znt.contactphone as contactphone,  "
            + " CONVERT(varchar(10) , T_TransferPerson.PassedTime, 20) as PassedTime, "
            + " CONVERT(varchar(10) , b.c0411, 20) as c0411,"
            + " isnull(T_TransferPerson.IsNotObbevik,'0') as IsNotObbevik "
            + " from a01 "
            + " left join A01_Function on a01.A00 = A01_Function.A00 "
            //查找最近一次是否有简历记录
            + "  left join "
            + "  ( select c04.a00,C0411  from c04 "
            + "  inner join (     select max(id) as  id ,a00 from c04   "
            + "  group by a00   ) c04b  "
            + "  on c04b.id=c04.id and c04b.a00=c04.a00  ) "
            + "  b on b.a00=a01.a00  "

            //字典表
            + "	 left join gb22611 on a01.a0104=gb22611.dmcod  "
            + "  left join gb3304 on a01.a0117=gb3304.dmcod"
            //转交表
            + "  inner join T_TransferPerson on T_TransferPerson.newa00=a01.a00 "
            + "and ToOrganDWCode in  "
            + " (select d00 from d01_node_r "
            + "  where nodeid='" + EscapeSql(nodeid) + "') and TransferState='1' "
            + " and Refuse='0' and ReceivedState='0' and (IsNotObbevik is null or IsNotObbevik = '0') "
            //机构名称
            + " left join partymana  as p on p.dmcod=T_TransferPerson.FromOrganDWCode"
            + " left join partymana  as toOrg on toOrg.dmcod=T_TransferPerson.ToOrganDWCode"
            + " left join ZB60B  as ZB60B on ZB60B.dmcod=T_TransferPerson.OutReason "
            + " left join Z_NodeTree as znt on znt.NodeId = T_TransferPerson.FromNode "
            + " order by T_TransferPerson.PassedTime";
            return DataSource.ExecuteQuery(re);

        }


        public static DataTable GetReceiveA00sForKqx(string nodeid)
        {
            // Matches ToNode directly instead of going through d01_node_r, and keeps only rows
            // with IsNotObbevik='1' and a NewA00. The sending name comes from the stored
            // FromOrganName.
            string sql = @" select T_TransferPerson.applyid as A00,a0101 as A0101, 
            gb22611.dmcpt as A0104, gb3304.dmcpt as A0117, 
            CONVERT(varchar(10) , A0107, 20) as A0107, 
            A01_Function.BJJA08_BJJA0801_Closed  as BJJA0801, 
            A01_Function.BJJA08_BJJA0830_Closed as BJJA0830, 
            T_TransferPerson.FromOrganName as p_dmcpt,znt.contactphone as contactphone, 
            CONVERT(varchar(10) , T_TransferPerson.PassedTime, 20) as PassedTime, 
            CONVERT(varchar(10) , b.c0411, 20) as c0411,
            isnull(T_TransferPerson.IsNotObbevik,'0') as IsNotObbevik
            from a01 
            left join A01_Function on a01.A00 = A01_Function.A00 
            --查找最近一次是否有简历记录
             left join 
             ( select c04.a00,C0411  from c04 
             inner join (     select max(id) as  id ,a00 from c04   
             group by a00   ) c04b  
             on c04b.id=c04.id and c04b.a00=c04.a00  )  
             b on b.a00=a01.a00  

            --字典表
            	 left join gb22611 on a01.a0104=gb22611.dmcod  
             left join gb3304 on a01.a0117=gb3304.dmcod
            --转交表
             inner join T_TransferPerson on T_TransferPerson.newa00=a01.a00 
           and T_TransferPerson.ToNode = '" + EscapeSql(nodeid) + @"' and TransferState='1' 
           and Refuse='0' and ReceivedState='0' and IsNotObbevik='1' and NewA00 is not null 
           --机构名称
           left join partymana  as p on p.dmcod=T_TransferPerson.FromOrganDWCode
            left join Z_NodeTree as znt on znt.NodeId = T_TransferPerson.FromNode 
            order by T_TransferPerson.PassedTime";
            return DataSource.ExecuteQuery(sql);
        }

        /// <summary>
        /// 根据当前登录机构得到其可接受的人员
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static DataTable GetReceiveA00sForAll(string nodeid)
        {
            // Lists both kinds of pending transfer for the node, ordered by IsNotObbevik. Rows with a
            // null IsNotObbevik sort first. The partymana name is used only when ToOrganName is set;
            // otherwise the full name is built from FromOrganDWCode.
            string re = @" select T_TransferPerson.applyid as A00,a0101 as A0101, 
            gb22611.dmcpt as A0104, gb3304.dmcpt as A0117, 
            CONVERT(varchar(10) , A0107, 20) as A0107, 
            A01_Function.BJJA08_BJJA0801_Closed  as BJJA0801, 
            A01_Function.BJJA08_BJJA0830_Closed as BJJA0830, 
            case when T_TransferPerson.ToOrganName is not NULL then " +
            " p.dmcpt " +
            " else dbo.D01_D0101_FullName(T_TransferPerson.FromOrganDWCode) " +
            @"end as p_dmcpt,znt.contactphone as contactphone, 
            CONVERT(varchar(10) , T_TransferPerson.PassedTime, 20) as PassedTime, 
            CONVERT(varchar(10) , b.c0411, 20) as c0411,
            isnull(T_TransferPerson.IsNotObbevik,'0') as IsNotObbevik
            from a01 
            left join A01_Function on a01.A00 = A01_Function.A00 
            --查找最近一次是否有简历记录
             left join 
             ( select c04.a00,C0411  from c04 
             inner join (     select max(id) as  id ,a00 from c04   
             group by a00   ) c04b  
             on c04b.id=c04.id and c04b.a00=c04.a00  )  
             b on b.a00=a01.a00  

            --字典表
            	 left join gb22611 on a01.a0104=gb22611.dmcod  
             left join gb3304 on a01.a0117=gb3304.dmcod
            --转交表
             inner join T_TransferPerson on T_TransferPerson.newa00=a01.a00 
           and T_TransferPerson.ToNode = '" + EscapeSql(nodeid) + @"' and TransferState='1' 
           and Refuse='0' and ReceivedState='0' 
           --机构名称
           left join partymana  as p on p.dmcod=T_TransferPerson.FromOrganDWCode
            left join Z_NodeTree as znt on znt.NodeId = T_TransferPerson.FromNode 
            order by T_TransferPerson.IsNotObbevik";
            return DataSource.ExecuteQuery(re);
        }

        /// <summary>
        /// 得到退回的人
        /// </summary>
        /// <returns></returns>
        public static DataTable GetBackA00s(string nodeid)
        {
            // Joins on the original A00, not NewA00, because returned transfers are shown to the
            // sender. The person's current unit (bjxa0112) must have a D01_Node_R row or the
            // person is dropped by the inner join. Rows also appear for direct child nodes of
            // nodeid whose IsMove is 0 or absent. The result has no ORDER BY, so row order is not
            // fixed.
            string re = @" select T_TransferPerson.applyid as A00,a0101 as A0101, 
            gb22611.dmcpt as A0104, gb3304.dmcpt as A0117, 
            CONVERT(varchar(10) , A0107, 20) as A0107, 
            A01_Function.BJJA08_BJJA0801_Closed  as BJJA0801, 
            A01_Function.BJJA08_BJJA0830_Closed as BJJA0830, 
            case when T_TransferPerson.ToOrganName is not NULL then T_TransferPerson.ToOrganName else dbo.D01_D0101_FullName(T_TransferPerson.ToOrganDWCode) end as p_dmcpt,
            CONVERT(varchar(10) , T_TransferPerson.PassedTime, 20)  as PassedTime,
            CONVERT(varchar(10) , b.c0411, 20)  as c0411,T_TransferPerson.RefuseReason as RefuseReason,
            isnull(T_TransferPerson.IsNotObbevik,'0') as IsNotObbevik
                from a01  left join partymana as a on a01.bjxa0112 = a.dmcod
                inner join D01_Node_R as r on a.Dmcod = r.D00 
                left join z_nodetree z on r.nodeid = z.nodeid
                left join Z_NodeTree_PartyMove m on r.nodeid = m.nodeid
                left join A01_Function on a01.A00 = A01_Function.A00 

            --字典表
            	 left join gb22611 on a01.a0104=gb22611.dmcod  
        --查找最近一次是否有简历记录
             left join 
             ( select c04.a00,C0411  from c04 
             inner join (     select max(id) as  id ,a00 from c04   
             group by a00   ) c04b  
             on c04b.id=c04.id and c04b.a00=c04.a00  )  
             b on b.a00=a01.a00  

             left join gb3304 on a01.a0117=gb3304.dmcod
            --转交表
             inner join T_TransferPerson on a01.a00 = T_TransferPerson.a00 
           and (T_TransferPerson.fromnode = '" + EscapeSql(nodeid) + "' or (z.parentid = '" + EscapeSql(nodeid) + @"' and IsNull(m.IsMove,0) = 0)) and TransferState='2' 
           and Refuse='1' and ReceivedState='0' 
 ";

            return DataSource.ExecuteQuery(re);

        }
        /// <summary>
        /// 根据ApplyId得到转交前人员所在节点
        /// </summary>
        /// <param name="applyid"></param>
        /// <returns></returns>
        public static string GetOldOrgan(string applyid)
        {
            // Reads the unit code the person was transferred out of. The applyid is escaped and
            // quoted into the literal.
            string sql = " select FromOrganDWCode from T_TransferPerson "
                    + " where applyid='" + EscapeSql(applyid) + "'";


            return DataSource.ExecuteScalar(sql).ToString();
        }

        //根据ApplyId得到转交前人员ID
        public static string GetOldA00(string applyid)
        {
            // Reads the original person id, the one the transfer row was created for.
            string sql = " select A00 from T_TransferPerson "
                    + " where applyid='" + EscapeSql(applyid) + "'";


            return DataSource.ExecuteScalar(sql).ToString();
        }

        //根据ApplyId得到转交后的人员副本ID
        public static string GetCopyA00(string applyid)
        {

            // Reads the copy's person id. It is set only by NewTransferPerson_obbevik;
            // NewTransferPerson does not write it.
            string sql = " select NewA00 from T_TransferPerson "
                    + " where applyid='" + EscapeSql(applyid) + "'";


            return DataSource.ExecuteScalar(sql).ToString();
        }



    }

}
