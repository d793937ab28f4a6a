/*
 * Reads and writes one member's record across several SQL Server tables keyed by A00, building
 * every statement as text. Get* methods select a member's rows, limited to a node and a BJXA0111
 * value, and store a "column,value;" snapshot of the first row in a static strLogOld* string. Add*
 * methods return INSERT text, with any sync SQL appended, for the caller to run; Update* methods
 * run their UPDATE at once on the caller's SqlCommand. Write input is one string of pairs split by
 * 'Ж', each pair split into column and value by '￡', and every write appends those pairs to the
 * matching static strLogNew* string. The log strings and the BJJA08 ID cache are static, so every
 * caller in the process shares them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
namespace SolraDex.Dyxxgl.Data.Person
{
    /// <summary>
    /// getPClass is the only instance method; everything else is static. Log text therefore lives
    /// in static strings shared by all callers, not in per-object state.
    /// </summary>
    public class Person
    {
        /// <summary>
        /// Cached BJJA08 ID used by AddSuperXueli. Either branch there takes the ID from the
        /// table.
        /// </summary>
        private static int maxidBJJA08 = -1;
        /// <summary>
        /// One logger for the class. The Get* fallbacks log only the stack trace of the failed
        /// stored-procedure call, not the exception message.
        /// </summary>
        public static log4net.ILog log = log4net.LogManager.GetLogger(typeof(Person));

        /// <summary>
        /// Returns the A01 row of personid if it is linked in A01_Node_R to nodeid, or to a node
        /// for which dbo.IsParentChildNode(nodeid, node) returns 1, and if its BJXA0111 equals
        /// flag. A coded column comes back twice: *_Hidden holds the stored code (Dmcod) and the
        /// plain alias holds the caption (Dmcpt). Code tables are left-joined, so an unknown code
        /// leaves the caption NULL and does not drop the row.
        /// </summary>
        public static DataTable GetPersonA01(string personid, string nodeid, string flag)
        {
            string strSql = "";

            // CONVERT(varchar(10), date, 20) keeps the first ten characters of style 20,
            // yyyy-mm-dd hh:mi:ss, which leaves yyyy-mm-dd. ZB01 and ZB80 are each joined twice
            // under different aliases because two columns look up each table. The A48 join only
            // takes A48 rows whose A4811 is '1'.
            strSql = "select A01.A0101 as A01_A0101,GB22611.Dmcod as A01_A0104_Hidden,GB22611.Dmcpt as A01_A0104,GB3304.Dmcod as A01_A0117_Hidden,GB3304.Dmcpt as A01_A0117,CONVERT(varchar(10) , A01.A0107, 20) as A01_A0107,A01.A0184 as A01_A0184,ZB01_A0111B.Dmcod as A01_A0111B_Hidden,ZB01_A0111B.Dmcpt as A01_A0111B,A01.BJXA0111C as A01_BJXA0111C,GB22613.Dmcod as A01_A0127_Hidden,GB22613.Dmcpt as A01_A0127,ZB80.Dmcod as A01_BJXA0101_Hidden,ZB80.Dmcpt as A01_BJXA0101,ZB125.Dmcod as A01_A0151_Hidden,ZB125.Dmcpt as A01_A0151,GB4762.Dmcod as A01_A0141_Hidden,GB4762.Dmcpt as A01_A0141,CONVERT(varchar(10) , A01.A0144, 20) as A01_A0144,CONVERT(varchar(10) , A01.A0134, 20) as A01_A0134,GB22612.Dmcod as A01_A0131_Hidden,GB22612.Dmcpt as A01_A0131,ZB07.Dmcod as A01_A0177_Hidden,ZB07.Dmcpt as A01_A0177,ZB02.Dmcod as A01_A0157B_Hidden,ZB02.Dmcpt as A01_A0157B,A01.BJXA0157C as A01_BJXA0157C,A01.A0187A as A01_A0187A,ZB01.Dmcod as A01_A0181A_Hidden,ZB01.Dmcpt as A01_A0181A,A01.BJXA0108 as A01_BJXA0108,A01.BJXA0112 as A01_BJXA0112,A01.A0162 as A01_A0162,A01.A0181 as A01_A0181,A01.A0199A as A01_A0199A,A01.A0199B as A01_A0199B,A01.A0198A as A01_A0198A,A01.A0198B as A01_A0198B,A01.A0198C as A01_A0198C,A01.A0193C as A01_A0193C,CONVERT(varchar(10) , A01.A0193D, 20) as A01_A0193D,CONVERT(varchar(10) , A01.A0193E, 20) as A01_A0193E,CONVERT(varchar(10) , A01.A0193F, 20) as A01_A0193F,partymana.Dmcpt as A01_BJXA0112_Show,A4807_ZB80.Dmcpt as A01_BJXA0101C, A01.BJXA0150 as A01_BJXA0150,A01.BJXA0106 as A01_BJXA0106 from A01 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 left join GB22611 on A01.A0104 = GB22611.Dmcod left join GB3304 on A01.A0117 = GB3304.Dmcod left join ZB01 as ZB01_A0111B on A01.A0111B = ZB01_A0111B.Dmcod left join GB22613 on A01.A0127 = GB22613.Dmcod left join ZB80 on A01.BJXA0101 = ZB80.Dmcod left join ZB125 on A01.A0151 = ZB125.Dmcod left join GB4762 on A01.A0141 = GB4762.Dmcod  left join GB22612 on A01.A0131 = GB22612.Dmcod left join ZB07 on A01.A0177 = ZB07.Dmcod left join ZB02 on A01.A0157B = ZB02.Dmcod left join ZB01 on A01.A0181A = ZB01.Dmcod left join Partymana on A01.BJXA0112 = Partymana.Dmcod left join A48 on A48.A00 = A01.A00 and A48.A4811 = '1' left join ZB80 A4807_ZB80 on A4807_ZB80.Dmcod = A48.A4807 where A01.A00='" + SqlText(personid) + "' and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            // Overwrites the shared strLogOldA01 with row 0 of the result, in the format
            // CodeSimple.getLogStringByDataTable builds.
            strLogOldA01 = CodeSimple.getLogStringByDataTable(dt,0);
            return dt;
        }

        /// <summary>
        /// Uses the same node and flag limits as GetPersonA01 and reads only A37 rows with A3799 =
        /// 1. UpdateA37BS filters on the same marker, so the row read here is the row that method
        /// changes.
        /// </summary>
        public static DataTable GetPersonA37(string personid, string nodeid, string flag)
        {
            string strSql = "";

            strSql = "select A37.A3711 as A37_A3711,A37.A3714 as A37_A3714,A37.A3707B as a37_A3707B,A37.A3707A as A37_A3707A,A37.A3708 as A37_A3708,A37.A3707C as A37_A3707C,A37.BJXA3702 as A37_BJXA3702 from A37 inner join A01 on A37.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 where A01.A00='" + SqlText(personid) + "' and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "' and A3799=1";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            strLogOldA37 = CodeSimple.getLogStringByDataTable(dt,0);
            return dt;
        }

        /// <summary>
        /// Returns BJXA0111 from one A01 row with this A00. The scalar is cast straight to string,
        /// so the column must come back as character data or null.
        /// </summary>
        public string getPClass(string a00)
        {
            string sql = "select top 1 BJXA0111 from a01 where a00='" + SqlText(a00) + "'";
            string result = (string)DataSource.ExecuteScalar(sql);
            return result;
        }

        /// <summary>
        /// First asks dbo.Dyxxgl_SelectPersonInfo for the A39 rows. If that call throws for any
        /// reason, the exception is logged and the inline query below runs instead, with the same
        /// person, node and flag limits. Both paths feed the same strLogOldA39 snapshot.
        /// </summary>
        public static DataTable GetPersonA39(string personid, string nodeid, string flag)
        {
            string strSql = "";

            DataTable dt;
            try
            {
                // Arguments are escaped with SqlText before string.Format puts them inside quotes.
                // flag and tblcod go in as N'' Unicode literals. tblcod is the only argument that
                // differs between the three callers of this procedure: A39, C02 and BJJA98.
                dt = DataSource.ExecuteQuery(string.Format("EXEC dbo.Dyxxgl_SelectPersonInfo @personid = '{0}', @nodeid = '{1}', @flag = N'{2}',  @tblcod = N'{3}'", SqlText(personid), SqlText(nodeid), SqlText(flag), "A39"));
            }
            catch (Exception ex)
            {
                // Nothing is rethrown. The method carries on with the inline query.
                log.Error(ex.StackTrace);
                // A3906 is selected raw as A39_A3906_Hidden and its ZB01 caption as A39_A3906, the
                // same code and caption pairing the other coded columns use.
                strSql = "select ZB85.Dmcod as A39_A3941_Hidden,ZB85.Dmcpt as A39_A3941,ZB86.Dmcod as A39_A3944_Hidden,ZB86.Dmcpt as A39_A3944,A39.A3901 as A39_A3901,GB4762.Dmcod as A39_A3921_Hidden,GB4762.Dmcpt as A39_A3921,CONVERT(varchar(10) , A39.A3924, 20) as A39_A3924,GB22615.Dmcod as A39_A3911_Hidden,GB22615.Dmcpt as A39_A3911, A3906 A39_A3906_Hidden,ZB01.Dmcpt as A39_A3906,  convert(varchar(10),A39.BJXA3901,20) as A39_BJXA3901 ,A3902 A39_A3902,A3905 A39_A3905  from A39 inner join A01 on A39.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 left join ZB01 on A39.A3906 = ZB01.Dmcod left join ZB85 on A39.A3941 = ZB85.Dmcod left join ZB86 on A39.A3944 = ZB86.Dmcod left join GB4762 on A39.A3921 = GB4762.Dmcod left join GB22615 on A39.A3911 = GB22615.Dmcod where A01.A00='" + SqlText(personid) + "'and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'";
                dt = DataSource.ExecuteQuery(strSql);
            }
            // Runs after either path, so the snapshot reflects whichever query actually produced
            // dt.
            strLogOldA39 = CodeSimple.getLogStringByDataTable(dt,0);
            return dt;
        }

        /// <summary>
        /// BJJA9901 and BJJA9914 are cast to varchar(20), so money values come back as text; for
        /// example, 1234.5 reads as 1234.50. AddBJJA99 and UpdateBJJA99 turn such text back with
        /// convert(money, ...).
        /// </summary>
        public static DataTable GetPersonBJJA99(string personid, string nodeid, string flag)
        {
            string strSql = "";

            // Same node and flag limits as the other Get* methods. BJJA99 has no marker column
            // here, so every BJJA99 row of the person is returned.
            strSql = "select cast(BJJA99.BJJA9901 as varchar(20)) as BJJA99_BJJA9901,cast(BJJA99.BJJA9914 as varchar(20)) as BJJA99_BJJA9914,BJJA99.BJJA9906 as BJJA99_BJJA9906 from BJJA99 inner join A01 on BJJA99.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 where A01.A00='" + SqlText(personid) + "'and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            strLogOldBJJA99 = CodeSimple.getLogStringByDataTable(dt,0);
            return dt;
        }

        /// <summary>
        /// Tries the shared stored procedure with tblcod C02 first. On any exception it logs the
        /// stack trace and falls back to the inline query.
        /// </summary>
        public static DataTable GetPersonC02(string personid, string nodeid, string flag)
        {
            DataTable dt;
            try
            {
                dt = DataSource.ExecuteQuery(string.Format("EXEC dbo.Dyxxgl_SelectPersonInfo @personid = '{0}', @nodeid = '{1}', @flag = N'{2}',  @tblcod = N'{3}'", SqlText(personid), SqlText(nodeid), SqlText(flag), "C02"));
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                string strSql = "";
                // The fallback returns C0234 twice: the raw code as C02_C0234_Hidden and the BJ507
                // caption as C02_C0234. C0217 is passed through dbo.DateFmt4.
                strSql = " select dbo.DateFmt4(C0217) C02_C0217,BJ507.dmcpt  C02_C0234 ,C0234  C02_C0234_Hidden  from C02 inner join A01 on C02.A00 = A01.A00 Left join BJ507 on C02.C0234 = BJ507.Dmcod inner join A01_Node_R as ANR on A01.A00 = ANR.A00 where A01.A00='" + SqlText(personid) + "'and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'";
                dt = DataSource.ExecuteQuery(strSql);
            }
            strLogOldC02 = CodeSimple.getLogStringByDataTable(dt, 0);
            return dt;
        }

        /// <summary>
        /// Reads only rows with BJJC0999 = 1. AddBJJC09 writes that marker as '1' and
        /// UpdateBJJC09BS filters on it.
        /// </summary>
        public static DataTable GetPersonBJJC09(string personid, string nodeid, string flag)
        {
            string strSql = "";

            strSql = " select dbo.DateFmt4(BJJC0901) BJJC09_BJJC0901   from BJJC09 inner join A01 on BJJC09.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 where A01.A00='" + SqlText(personid) + "'and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "' and BJJC09.BJJC0999 =1";
            DataTable dt = DataSource.ExecuteQuery(strSql);

            strLogOldBJJC09 = CodeSimple.getLogStringByDataTable(dt, 0);
            return dt;
        }


        /// <summary>
        /// Reads the BJJA08 row marked BJJA0812 = 1, with BJJA0801 translated through ZB64.
        /// AddSuperXueli writes that marker on the rows it inserts from education pairs.
        /// </summary>
        public static DataTable GetPersonSuperXueli(string personid, string nodeid, string flag)
        {
            string strSql = "";
            strSql = "select ZB64.Dmcod as SuperXueli_Hidden,ZB64.Dmcpt as SuperXueli,BJJA08.BJJA0806 as SuperSchool,BJJA08.BJJA0809 as SuperZhuanye from BJJA08 inner join A01 on BJJA08.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 left join ZB64 on BJJA08.BJJA0801 = ZB64.Dmcod where A01.A00='" + SqlText(personid) + "' and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'and BJJA08.BJJA0812 = 1";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            // GetPersonSuperXuewei writes the same strLogOldBJJA08, so whichever of the two runs
            // last sets the stored snapshot.
            strLogOldBJJA08 = CodeSimple.getLogStringByDataTable(dt, 0);
            return dt;
        }

        /// <summary>
        /// Same table as GetPersonSuperXueli but keyed on BJJA0834 = 1, with BJJA0830 looked up in
        /// GB6864. A row carries both markers when AddSuperXueli receives both value strings.
        /// </summary>
        public static DataTable GetPersonSuperXuewei(string personid, string nodeid, string flag)
        {
            string strSql = "";
            strSql = "select GB6864.Dmcod as SuperXuewei_Hidden,GB6864.Dmcpt as SuperXuewei from BJJA08 inner join A01 on BJJA08.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 left join GB6864 on BJJA08.BJJA0830 = GB6864.Dmcod where A01.A00='" + SqlText(personid) + "' and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'and BJJA08.BJJA0834 = 1";
            DataTable dt = DataSource.ExecuteQuery(strSql);

            strLogOldBJJA08 = CodeSimple.getLogStringByDataTable(dt, 0);
            return dt;
        }

        /// <summary>
        /// Reads A06 rows marked A0699 = 1. AddSuperZhicheng writes that marker and
        /// UpdateSuperZhicheng filters on it.
        /// </summary>
        public static DataTable GetPersonSuperZhicheng(string personid, string nodeid, string flag)
        {
            string strSql = "";

            strSql = "select GB8561.Dmcod as SuperZhicheng_Hidden,GB8561.Dmcpt as SuperZhicheng from A06 inner join A01 on A06.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 left join GB8561 on A06.A0601 = GB8561.Dmcod where A01.A00='" + SqlText(personid) + "' and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'and A06.A0699 = 1";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            strLogOldA06 = CodeSimple.getLogStringByDataTable(dt, 0);
            return dt;
        }

        /// <summary>
        /// Leaves out C05 rows whose C0524 is '0' or '5'. dbo.C05_C0501B_BJXC0501C_C0504 is called
        /// with the person's A00 for each remaining joined row, so one UnitDuty row comes back per
        /// matching C05 and node-link pair.
        /// </summary>
        public static DataTable GetPersonC05(string personid, string nodeid, string flag)
        {
            string strSql = "";
            strSql = "SELECT dbo.C05_C0501B_BJXC0501C_C0504(C05.a00) as UnitDuty from C05 inner join A01 on C05.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 where C05.A00='" + SqlText(personid) + "' and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'and C05.C0524 NOT IN ('0','5')";
            DataTable dt = DataSource.ExecuteQuery(strSql);

            strLogOldC05 = CodeSimple.getLogStringByDataTable(dt, 0);
            return dt;
        }

        /// <summary>
        /// Returns A02_A0215_All under the same UnitDuty alias GetPersonC05 uses, but logs it in
        /// its own strLogOldA01_function.
        /// </summary>
        public static DataTable GetPersonA01_function(string personid, string nodeid, string flag)
        {
            string strSql = "";
            strSql = "SELECT A02_A0215_All as UnitDuty from A01_function inner join A01 on A01_function.A00 = A01.A00 inner join A01_Node_R as ANR on A01.A00 = ANR.A00 where A01_function.A00='" + SqlText(personid) + "' and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);

            strLogOldA01_function = CodeSimple.getLogStringByDataTable(dt, 0);
            return dt;
        }
        /// <summary>
        /// These auto-properties start as null, unlike the field pairs further down that start as
        /// "". In C#, concatenating null acts as an empty string, so the first append in AddC02 or
        /// UpdateC02 still yields plain "column,value;" text.
        /// </summary>
        public static string strLogNewC02 { get; set; }
        public static string strLogOldC02 { get; set; }

        public static string strLogNewBJJC09 { get; set; }
        public static string strLogOldBJJC09 { get; set; }



        /// <summary>
        /// Tries the stored procedure with tblcod BJJA98 first, then falls back to the inline query
        /// below.
        /// </summary>
        public static DataTable GetPersonBJJA98(string personid, string nodeid, string flag)
        {
            string strSql = "";
            DataTable dt;
            try
            {
                dt = DataSource.ExecuteQuery(string.Format("EXEC dbo.Dyxxgl_SelectPersonInfo @personid = '{0}', @nodeid = '{1}', @flag = N'{2}',  @tblcod = N'{3}'", SqlText(personid), SqlText(nodeid), SqlText(flag), "BJJA98"));
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                // Unlike the other fallbacks, this query joins A01_Node_R straight to BJJA98.A00
                // and only left-joins A01. The A01.BJXA0111 test in the WHERE clause still drops
                // any row that has no A01 match.
                strSql = "select convert(varchar(10),BJJA98.BJJA9801, 20) as BJJA98_BJJA9801,convert(varchar(10),BJJA98.BJJA9804, 20) as BJJA98_BJJA9804,BJJA98.BJJA9814 as BJJA98_BJJA9814,BJJA98.BJJA9816 as BJJA98_BJJA9816,BJ080.Dmcod as BJJA98_BJJA9819_hidden,BJ080.Dmcpt as BJJA98_BJJA9819,BJ081.Dmcod as BJJA98_BJJA9822_hidden,BJ081.Dmcpt as BJJA98_BJJA9822,ZB02.Dmcod as BJJA98_BJJA9828_hidden,ZB02.Dmcpt as BJJA98_BJJA9828,BJJA98.BJJA9825 as BJJA98_BJJA9825,BJJA98.BJJA9831 as BJJA98_BJJA9831,gbt4754.Dmcod as BJJA98_BJJA9834_hidden,gbt4754.Dmcpt as BJJA98_BJJA9834,BJ082.Dmcod as BJJA98_BJJA9837_hidden,BJ082.Dmcpt as BJJA98_BJJA9837,ZB01.Dmcod as BJJA98_BJJA9840_hidden,ZB01.Dmcpt as BJJA98_BJJA9840,BJJA98.BJJA9843 as BJJA98_BJJA9843,BJJA98.BJJA9846 as BJJA98_BJJA9846,BJJA98.BJJA9849 as BJJA98_BJJA9849 from BJJA98 inner join A01_Node_R as ANR on BJJA98.A00 = ANR.A00 left join BJ080 on BJJA98.BJJA9819 = BJ080.Dmcod left join BJ081 on BJJA98.BJJA9822 = BJ081.Dmcod left join ZB02 on BJJA98.BJJA9828 = ZB02.Dmcod left join gbt4754 on BJJA98.BJJA9834 = gbt4754.Dmcod left join BJ082 on BJJA98.BJJA9837 = BJ082.Dmcod left join ZB01 on BJJA98.BJJA9840 = ZB01.Dmcod left join A01 on BJJA98.A00 = A01.A00 where BJJA98.A00='" + SqlText(personid) + "' and (ANR.NodeID ='" + SqlText(nodeid) + "' or dbo.IsParentChildNode('" + SqlText(nodeid) + "',ANR.NodeID) = 1) and A01.BJXA0111 ='" + SqlText(flag) + "'";
                dt = DataSource.ExecuteQuery(strSql);
            }
            strLogOldBJJA98 = CodeSimple.getLogStringByDataTable(dt,0);
            return dt;

        }
        

        /// <summary>
        /// Builds an INSERT for a new A01 row followed by an UPDATE that sets bjxa0198 = 2 for the
        /// same A00, joined by ';' into one batch that the caller runs. The result is empty when
        /// stra01values is empty or every value in it is empty.
        /// </summary>
        public static string AddA01(string personid, string stra01values, string flag, string organid, System.Data.SqlClient.SqlCommand cmd)
        {
            string resultsql = string.Empty;
            string strsql = "";
            string strsql0 = "";
            string strsql01 = "";
            string[] strColumn;//列名
            int i = 0;
            string[] a01s;
            bool IsInKEYDATAInput = false;
            if (stra01values != "")
            {
                strsql = "insert into A01(";
                strsql0 = "A00,BJXA0111,BJXA0112";
                // An empty organid becomes the text null. It is inserted quoted and then turned
                // into SQL NULL by the Replace below.
                if (organid == "")
                {
                    organid = "null";
                }
                // strsql01 always ends inside an open literal. Each pair adds ','value, which
                // closes the previous literal and opens the next, and the final ')' closes the
                // last one.
                strsql01 = "'" + SqlText(personid) + "','" + SqlText(flag) + "','" + SqlText(organid);
                a01s = stra01values.Split(new char[] { 'Ж' });


                for (i = 0; i < a01s.Length; i++)
                {
                    // A pair must contain '￡'. A piece without it has no element 1 and throws
                    // IndexOutOfRangeException.
                    strColumn = a01s[i].Split(new char[] { '￡' });
                    strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                    strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                    // Appends to the shared strLogNewA01 even if the insert is later dropped
                    // because no value was filled.
                    strLogNewA01 = strLogNewA01 + strColumn[0] + "," + strColumn[1] + ";";
                    // Here any non-empty value counts as data, including the text null. The other
                    // Add* methods also ignore "null".
                    if (strColumn[1] != "")
                    {
                        IsInKEYDATAInput = true;
                    }
                }
                if (IsInKEYDATAInput)
                {
                    strsql = strsql + strsql0 + ") values(" + strsql01 + "')";
                    // Example: personid P, flag F, organid empty, pairs A0101￡x and A0104￡1 give
                    // insert into A01(A00,BJXA0111,BJXA0112,[A0101],[A0104])
                    // values('P','F','null','x','1'), and the Replace turns 'null' into null.
                    strsql = strsql.Replace("'null'", "null");

                    resultsql = resultsql + strsql + 
                        " \n;\n  update a01 set bjxa0198 = 2 where a00='" + SqlText(personid) + "' ";//修改IsSyncServer为待同步
                }
            }
            // strsql equals the bare prefix only if the input was non-empty but held no filled
            // value. With empty input, strsql and resultsql are both empty. Either way the method
            // returns "" when nothing was built.
            if (strsql != "insert into A01(")
            { return resultsql; }
            else
                return "";
        }
        /// <summary>
        /// Inserts one A37 row whose ID is the person's highest A37 ID plus one, from GetMaxID. The
        /// method writes no A3799 value itself, so GetPersonA37 and UpdateA37BS see the row only if
        /// the pairs or the table supply A3799 = 1.
        /// </summary>
        public static string AddA37(string personid, string stra37values, System.Data.SqlClient.SqlCommand cmd)
        { 
            string strsql = "";
            string strsql0 = "";
            string[] strColumn;
            string strsql01 = "";
            int i = 0;
            string[] a37s;
            bool IsInKEYDATAInput = false;
            if (stra37values != "")
            {
                strsql = "insert into A37(";
                strsql0 = "A00,ID";
                // The ID sits inside quotes here, so it reaches SQL as a string literal such as
                // '3'. AddBJJC09 writes its ID unquoted.
                strsql01 = "'" + SqlText(personid) + "','" + GetMaxID("a37", personid);
                a37s = stra37values.Split(new char[] { 'Ж' });


                for (i = 0; i < a37s.Length; i++)
                {
                    strColumn = a37s[i].Split(new char[] { '￡' });
                    strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                    strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                    strLogNewA37 = strLogNewA37 + strColumn[0] + "," + strColumn[1] + ";";
                    // A value counts as data only if it is non-empty and not the text null, so a
                    // form that sends only nulls produces no insert.
                    if (strColumn[1] != "" && strColumn[1] != "null")
                    {
                        IsInKEYDATAInput = true;
                    }
                }
                if (IsInKEYDATAInput)
                {
                    strsql = strsql + strsql0 + ") values(" + strsql01 + "')";
                    strsql = strsql.Replace("'null'", "null");
                    // When A37 has a sync definition, the text from executeSynSQL is appended to
                    // the returned batch. It takes effect only when the caller runs the result.
                    if (SynExecute.isExistSyn("A37"))
                    {
                        strsql += SynExecute.executeSynSQL("A37", "A00", personid, cmd);
                    }
                }
            }
            if (strsql != "insert into A37(")
            { return strsql; }
            else
                return "";
        }
        /// <summary>
        /// Inserts a row with BJJC0999 = '1', the marker GetPersonBJJC09 and UpdateBJJC09BS select
        /// on. The ID is unquoted; for example, the values start 'P',4,'1 before the first pair.
        /// </summary>
        public static string AddBJJC09(string personid, string strBJJC09Values, System.Data.SqlClient.SqlCommand cmd)
        { 
            string strsql = "";
            string strsql0 = "";
            string[] strColumn;
            string strsql01 = "";
            int i = 0;
            string[] BJJC09s;
            bool IsInKEYDATAInput = false;
            if (strBJJC09Values != "")
            {
                strsql = "insert into BJJC09(";
                strsql0 = "A00,ID,BJJC0999";
                strsql01 = "'" + SqlText(personid) + "'," + GetMaxID("BJJC09", personid) + ",'1";//标记为现任职务
                BJJC09s = strBJJC09Values.Split(new char[] { 'Ж' });


                for (i = 0; i < BJJC09s.Length; i++)
                {
                    // Skips pieces with no '￡' instead of failing on element 1. For example,
                    // "a￡1Ж" splits into "a￡1" and an empty piece, and the empty piece is skipped.
                    if (BJJC09s[i].IndexOf('￡') == -1)
                    {
                        continue;
                    }
                    strColumn = BJJC09s[i].Split(new char[] { '￡' });
                    strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                    strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                    strLogNewBJJC09 = strLogNewBJJC09 + strColumn[0] + "," + strColumn[1] + ";";
                    if (strColumn[1] != "" && strColumn[1] != "null")
                    {
                        IsInKEYDATAInput = true;
                    }

                }
                if (IsInKEYDATAInput)
                {
                    strsql = strsql + strsql0 + ") values(" + strsql01 + "')";
                    strsql = strsql.Replace("'null'", "null");
                    if (SynExecute.isExistSyn("BJJC09"))
                    {
                        strsql += SynExecute.executeSynSQL("BJJC09", "A00", personid, cmd);
                    }
                }
            }
            if (strsql != "insert into BJJC09(")
            { return strsql; }
            else
                return "";
        }
        /// <summary>
        /// Writes only A00 and the given pairs, with no ID column. With empty input strsql stays
        /// "", which does not equal the prefix, so the method returns two newlines rather than an
        /// empty string.
        /// </summary>
        public static string AddA39(string personid, string stra39values, System.Data.SqlClient.SqlCommand cmd)
        { 
            string strsql = "";
            string strsql0 = "";
            string[] strColumn;
            string strsql01 = "";
            int i = 0;
            string[] a39s;
            bool IsInKEYDATAInput = false;
            if (stra39values != "")
            {
                strsql = "insert into A39(";
                strsql0 = "A00";
                strsql01 = "'" + SqlText(personid);
                a39s = stra39values.Split(new char[] { 'Ж' });

                for (i = 0; i < a39s.Length; i++)
                {
                    strColumn = a39s[i].Split(new char[] { '￡' });
                    strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                    strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                    strLogNewA39 = strLogNewA39 + strColumn[0] + "," + strColumn[1] + ";";
                    if (strColumn[1] != "" && strColumn[1] != "null")
                    {
                        IsInKEYDATAInput = true;
                    }
                }
                if (IsInKEYDATAInput)
                {
                    strsql = strsql + strsql0 + ") values(" + strsql01 + "')";
                    strsql = strsql.Replace("'null'", "null");
                    if (SynExecute.isExistSyn("A39"))
                    {
                        strsql += SynExecute.executeSynSQL("A39", "A00", personid, cmd);
                    }
                }
            }
            // Newlines around the INSERT keep it apart from other statements the caller puts in
            // the same batch.
            if (strsql != "insert into A39(")
			{return "\n" + strsql + "\n";}
            else
                return "";
        }
        /// <summary>
        /// Inserts one BJJA99 row in which bjja9901 is stored through convert(money, ...). IsCost
        /// tracks whether the last value written is already closed, so the next value knows whether
        /// to close a literal or start a new one. With empty input the method returns two newlines.
        /// </summary>
        public static string AddBJJA99(string personid, string strbjja99values, System.Data.SqlClient.SqlCommand cmd)
        { 
            string strsql = "";
            string strsql0 = "";
            string[] strColumn;
            string strsql01 = "";
            int i = 0;
            string[] bjja99s;
            bool IsCost = false;
            bool IsInKEYDATAInput = false;
            if (strbjja99values != "")
            {
                strsql = "insert into BJJA99(";
                strsql0 = "A00";
                strsql01 = "'" + SqlText(personid);
                bjja99s = strbjja99values.Split(new char[] { 'Ж' });

                for (i = 0; i < bjja99s.Length; i++)
                {
                    strColumn = bjja99s[i].Split(new char[] { '￡' });
                    // Matching on bjja9901 ignores case. Every other column goes in as a quoted
                    // literal.
                    if (strColumn[0].ToLower() != "bjja9901")
                    {

                        strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                        if (IsCost)
                        {
                            // The previous item was a closed convert(...), so this value only
                            // opens a new literal with ,' instead of closing one with ','.
                            strsql01 = strsql01 + ",'" + SqlText(strColumn[1]);
                            IsCost = false;
                        }
                        else
                        {
                            strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                        }
                        strLogNewBJJA99 = strLogNewBJJA99 + strColumn[0] + "," + strColumn[1] + ";";
                        if (strColumn[1] != "" && strColumn[1] != "null")
                        {
                            IsInKEYDATAInput = true;
                        }
                    }
                    else
                    {
                        strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                        // Closes the open literal and writes the value as a complete
                        // convert(money,'v'). A value given as the text null becomes
                        // convert(money,null) after the Replace.
                        strsql01 = strsql01 + "',convert(money,'" + SqlText(strColumn[1]) + "')";
                        IsCost = true;
                        if (strColumn[1] != "" && strColumn[1] != "null")
                        {
                            IsInKEYDATAInput = true;
                        }
                    }
                    // Closes the last literal unless the loop ended on the money column, which is
                    // already closed. Trace for P with bjja9906￡x, bjja9901￡5, bjja9914￡3: 'P,
                    // then 'P','x, then 'P','x',convert(money,'5'), then
                    // 'P','x',convert(money,'5'),'3, then the closing quote.
                    if (i == bjja99s.Length - 1 && !IsCost)
                    {
                        strsql01 += "'";
                    }
                }
                if (IsInKEYDATAInput)
                {
                    // Only ')' is added here, because the loop already closed the last value.
                    strsql = strsql + strsql0 + ") values(" + strsql01 + ")";

                    strsql = strsql.Replace("'null'", "null");
                    if (SynExecute.isExistSyn("BJJA99"))
                    {
                        strsql += SynExecute.executeSynSQL("BJJA99", "A00", personid, cmd);
                    }
                }
            }
            // The bare prefix means pairs were given but none was filled, so nothing is returned.
            if (strsql == "insert into BJJA99(")
            { return ""; }
            else
                return "\n" + strsql + "\n";
        }
        /// <summary>
        /// Same layout as AddBJJA99, but no column is converted to money. Every value is a quoted
        /// literal, and the loop closes the last one.
        /// </summary>
        public static string AddBJJA98(string personid, string strbjja98values, System.Data.SqlClient.SqlCommand cmd)
        { 
            string strsql = "";
            string strsql0 = "";
            string[] strColumn;
            string strsql01 = "";
            int i = 0;
            string[] bjja98s;
            bool IsCost = false;
            bool IsInKEYDATAInput = false;
            if (strbjja98values != "")
            {
                strsql = "insert into BJJA98(";
                strsql0 = "A00";
                strsql01 = "'" + SqlText(personid);
                bjja98s = strbjja98values.Split(new char[] { 'Ж' });
                for (i = 0; i < bjja98s.Length; i++)
                {
                    strColumn = bjja98s[i].Split(new char[] { '￡' });
                    strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                    if (IsCost)
                    {
                        strsql01 = strsql01 + ",'" + SqlText(strColumn[1]);
                        IsCost = false;
                    }
                    else
                    {
                        strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                    }
                    strLogNewBJJA98 = strLogNewBJJA98 + strColumn[0] + "," + strColumn[1] + ";";
                    if (strColumn[1] != "" && strColumn[1] != "null")
                    {
                        IsInKEYDATAInput = true;
                    }
                    // Closes the literal left open by the last pair, since the values clause below
                    // adds only ')'.
                    if (i == bjja98s.Length - 1 && !IsCost)
                    {
                        strsql01 += "'";
                    }
                }
                if (IsInKEYDATAInput)
                {
                    strsql = strsql + strsql0 + ") values(" + strsql01 + ")";
                    strsql = strsql.Replace("'null'", "null");
                    if (SynExecute.isExistSyn("BJJA98"))
                    {
                        // The sync text is appended after the INSERT and is returned with it,
                        // wrapped in newlines.
                        strsql += SynExecute.executeSynSQL("BJJA98", "A00", personid, cmd);
                    }
                }
            }
            if (strsql != "insert into BJJA98(")
            { return "\n" + strsql + "\n"; }
            else
                return "";
        }
        /// <summary>
        /// Builds an INSERT for one C02 row from the pairs using the same literal layout as
        /// AddBJJA98. With empty input it returns two newlines.
        /// </summary>
        public static string AddC02(string personid, string strC02Values, System.Data.SqlClient.SqlCommand cmd)
        { 
            string strsql = "";
            string strsql0 = "";
            string[] strColumn;
            string strsql01 = "";
            int i = 0;
            string[] c02s;
            bool IsCost = false;
            bool IsInKEYDATAInput = false;
            if (strC02Values != "")
            {
                strsql = "insert into C02(";
                strsql0 = "A00";
                strsql01 = "'" + SqlText(personid);
                c02s = strC02Values.Split(new char[] { 'Ж' });
                for (i = 0; i < c02s.Length; i++)
                {
                    strColumn = c02s[i].Split(new char[] { '￡' });
                    strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                    if (IsCost)
                    {
                        strsql01 = strsql01 + ",'" + SqlText(strColumn[1]);
                        IsCost = false;
                    }
                    else
                    {
                        strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                    }
                    strLogNewC02 = strLogNewC02 + strColumn[0] + "," + strColumn[1] + ";";
                    if (strColumn[1] != "" && strColumn[1] != "null")
                    {
                        IsInKEYDATAInput = true;
                    }
                    // Closes the literal left open by the last pair. The values clause below adds
                    // only ')'.
                    if (i == c02s.Length - 1 && !IsCost)
                    {
                        strsql01 += "'";
                    }
                }
                if (IsInKEYDATAInput)
                {
                    strsql = strsql + strsql0 + ") values(" + strsql01 + ")";
                    strsql = strsql.Replace("'null'", "null");
                    if (SynExecute.isExistSyn("C02"))
                    {
                        strsql += SynExecute.executeSynSQL("C02", "A00", personid, cmd);
                    }
                }
            }
            if (strsql != "insert into C02(")
            { return "\n" + strsql + "\n"; }
            else
                return "";
        }
        /// <summary>
        /// Education pairs become one BJJA08 row marked BJJA0812 = '1'. If degree pairs are also
        /// given, they go onto that same row with BJJA0834 = '1'. With only degree pairs, the row
        /// gets BJJA0834 alone. Each inserted row gets a fresh GUID in recordid. With both strings
        /// empty, the method returns two newlines.
        /// </summary>
        public static string AddSuperXueli(string personid, string strsuperxuelivalues, string strsuperxueweivalues, System.Data.SqlClient.SqlCommand cmd)
        { 
            string strsql = "";
            string strsql0 = "";
            string[] strColumn;
            string strsql01 = "";
            int i = 0;
            string[] superxuelis;
            bool IsInKEYDATAInput = false;
            int newMaxID = 0;
            if (strsuperxuelivalues != "")
            {
                // Both branches take the ID from the table. The cache is shared by all callers
                // and is written only on this branch.
                if (maxidBJJA08 != -1)
                {
                    newMaxID = GetMaxID("BJJA08", personid);
                    maxidBJJA08 = newMaxID;
                }
                else
                {
                    // Takes the next per-member ID from the table.
                    newMaxID = GetMaxID("BJJA08", personid);
                }
                strsql = " insert into BJJA08(";
                strsql0 = "A00,ID,BJJA0812";
                // The ID is unquoted and the marker opens as '1, so the pairs that follow keep the
                // ','value pattern.
                strsql01 = "'" + SqlText(personid) + "'," + newMaxID + ",'1";
                superxuelis = strsuperxuelivalues.Split(new char[] { 'Ж' });
                for (i = 0; i < superxuelis.Length; i++)
                {
                    strColumn = superxuelis[i].Split(new char[] { '￡' });
                    strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                    strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                    strLogNewBJJA08 = strLogNewBJJA08 + strColumn[0] + "," + strColumn[1] + ";";
                    if (strColumn[1] != "" && strColumn[1] != "null")
                    {
                        IsInKEYDATAInput = true;
                    }
                }
                if (strsuperxueweivalues != "")
                {
                    // Degree pairs join the same row. BJJA0834 and its '1 value are placed just
                    // before them in the column and value lists.
                    strsql0 += ",BJJA0834";
                    strsql01 += "','1";
                    string[] superxueweis;
                    superxueweis = strsuperxueweivalues.Split(new char[] { 'Ж' });
                    for (i = 0; i < superxueweis.Length; i++)
                    {
                        strColumn = superxueweis[i].Split(new char[] { '￡' });
                        strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                        strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                        strLogNewBJJA08 = strLogNewBJJA08 + strColumn[0] + "," + strColumn[1] + ";";
                        if (strColumn[1] != "" && strColumn[1] != "null")
                        {
                            IsInKEYDATAInput = true;
                        }
                    }
                }
                if (IsInKEYDATAInput)
                {
                    // recordid is added after the last open literal is closed. Example:
                    // values('P',2,'1','x','<guid>'), with the GUID as a quoted string.
                    strsql = strsql + strsql0 + ",recordid) values(" + strsql01 + "','" + Guid.NewGuid().ToString() + "')";
                    strsql = strsql.Replace("'null'", "null");
                    if (SynExecute.isExistSyn("BJJA08"))
                    {
                        // Here the sync text is appended directly after the INSERT. The
                        // degree-only branch below puts newlines around the INSERT first.
                        strsql += SynExecute.executeSynSQL("BJJA08", "A00", personid, cmd);
                    }

                }
            }
            else
            {
                // Degree-only path. It builds the row the same way, with BJJA0834 in place of
                // BJJA0812.
                if (strsuperxueweivalues != "")
                {
                    if (maxidBJJA08 != -1)
                    {
                        newMaxID = GetMaxID("BJJA08", personid);
                        maxidBJJA08 = newMaxID;
                    }
                    else
                    {
                        // Takes the next per-member ID from the table, as the education branch
                        // does.
                        newMaxID = GetMaxID("BJJA08", personid);
                    }
                    strsql = " insert into BJJA08(";
                    strsql0 = "A00,ID,BJJA0834";
                    strsql01 = "'" + SqlText(personid) + "'," + newMaxID + ",'1";
                    string[] superxueweis;
                    superxueweis = strsuperxueweivalues.Split(new char[] { 'Ж' });
                    for (i = 0; i < superxueweis.Length; i++)
                    {
                        strColumn = superxueweis[i].Split(new char[] { '￡' });
                        strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                        strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                        strLogNewBJJA08 = strLogNewBJJA08 + strColumn[0] + "," + strColumn[1] + ";";
                        if (strColumn[1] != "" && strColumn[1] != "null")
                        {
                            IsInKEYDATAInput = true;
                        }
                    }
                    if (IsInKEYDATAInput)
                    {
                        strsql = strsql + strsql0 + ",recordid) values(" + strsql01 + "','" + Guid.NewGuid().ToString() + "')";
                        strsql = strsql.Replace("'null'", "null");
                        if (SynExecute.isExistSyn("BJJA08"))
                        {
                            // Puts newlines before and after the INSERT, then appends the sync
                            // text.
                            strsql = "\n" + strsql + "\n" + SynExecute.executeSynSQL("BJJA08", "A00", personid, cmd);
                        }

                    }
                }

            }
            if (strsql != " insert into BJJA08(")
			{return "\n" + strsql + "\n";}
            else
                return "";
        }
        /// <summary>
        /// Inserts one A06 row marked A0699 = '1', using the person's next A06 ID and a new GUID in
        /// recordid. The sync text follows the INSERT after a newline.
        /// </summary>
        public static string AddSuperZhicheng(string personid, string strsuperzhichengvalues, System.Data.SqlClient.SqlCommand cmd)
        { 
            string strsql = "";
            string strsql0 = "";
            string[] strColumn;
            string strsql01 = "";
            int i = 0;
            string[] superzhichengs;
            bool IsInKEYDATAInput = false;
            if (strsuperzhichengvalues != "")
            {
                int newMaxID = GetMaxID("A06", personid);
                strsql = " insert into A06(";
                strsql0 = "A00,ID,A0699";
                strsql01 = "'" + SqlText(personid) + "'," + newMaxID + ",'1";

                superzhichengs = strsuperzhichengvalues.Split(new char[] { 'Ж' });
                for (i = 0; i < superzhichengs.Length; i++)
                {
                    strColumn = superzhichengs[i].Split(new char[] { '￡' });
                    strsql0 = strsql0 + "," + SqlName(strColumn[0]);
                    strsql01 = strsql01 + "','" + SqlText(strColumn[1]);
                    strLogNewA06 = strLogNewA06 + strColumn[0] + "," + strColumn[1] + ";";
                    if (strColumn[1] != "" && strColumn[1] != "null")
                    {
                        IsInKEYDATAInput = true;
                    }
                }
                if (IsInKEYDATAInput)
                {
                    strsql = strsql + strsql0 + ",recordid) values(" + strsql01 + "','" + Guid.NewGuid().ToString() + "')";
                    strsql = strsql.Replace("'null'", "null");
                    if (SynExecute.isExistSyn("A06"))
                    {
                        strsql = "\n" + strsql + "\n" + SynExecute.executeSynSQL("A06", "A00", personid, cmd);
                    }
                }

            }
            if (strsql != " insert into A06(")
            { return "\n" + strsql + "\n"; }
            else
                return "";
        }
        /// <summary>
        /// Runs an UPDATE of all given A01 columns for this A00, then sets bjxa0112 from organid,
        /// then runs the A01 sync, all on the caller's cmd. Nothing runs when stra01values is
        /// empty, including the bjxa0112 update.
        /// </summary>
        public static void UpdateA01(string personid, string stra01values, System.Data.SqlClient.SqlCommand cmd,
			string organid)
        {
            string strsql = "";
            string[] a01s;
            int i = 0;
            if (stra01values != "")
            {
                strsql = "update A01 set ";

                string[] strcols = stra01values.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    a01s = strcols[i].Split(new char[] { '￡' });
                    // Each pair becomes [col]='value' followed by a comma. TrimEnd removes the
                    // last comma after the loop.
                    strsql = strsql + SqlName(a01s[0]) + "='" + SqlText(a01s[1]) + "',";
                    strLogNewA01 = strLogNewA01 + a01s[0] + "," + a01s[1] + ";";
                }
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "'";
                
				// A value sent as the text null becomes SQL NULL; for example, [A0141]='null'
				// becomes [A0141]=null.
				strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                // Only the exact text "null" is written unquoted as NULL. Any other organid is
                // stored as a quoted literal, and unlike AddA01, an empty organid is stored as ''
                // here.
                if (organid != "null")
                {
                    DataSource.ExecuteNonQuery("update a01 set bjxa0112 ='" + SqlText(organid) + "' where a00='" + SqlText(personid) + "'", cmd);
                }
                else
                {
                    DataSource.ExecuteNonQuery("update a01 set bjxa0112 =" + organid + " where a00='" + SqlText(personid) + "'", cmd);
                }
                // Update methods pass cmd to SynExecute.executeSyn. The Add methods instead append
                // the string returned by executeSynSQL to their result.
                if (SynExecute.isExistSyn("A01"))
                {
                    SynExecute.executeSyn("A01", "A00", personid, cmd);
                }
            }
        }

        /// <summary>
        /// Paired log strings per table. Get* methods overwrite the Old value with a snapshot. Add*
        /// and Update* methods append "column,value;" entries to the New value. Nothing in this
        /// class resets them, so entries from earlier saves stay until some other code clears them.
        /// </summary>
        public static string strLogNewA01 = "";
        public static string strLogOldA01 = "";

        public static string strLogNewA37 = "";
        public static string strLogOldA37 = "";

        public static string strLogNewA39 = "";
        public static string strLogOldA39 = "";

        public static string strLogNewBJJA99 = "";
        public static string strLogOldBJJA99 = "";

        public static string strLogNewBJJA98 = "";
        public static string strLogOldBJJA98 = "";

        public static string strLogNewBJJA08 = "";
        public static string strLogOldBJJA08 = "";
        public static string strLogNewA06 = "";
        public static string strLogOldA06 = "";
        public static string strLogNewC05 = "";
        public static string strLogOldC05 = "";

        public static string strLogNewA01_function = "";
        public static string strLogOldA01_function = "";

        public static string strLogNewjjfz = "";
        public static string strLogOldjjfz = "";
        public static string strLogNewfzdx = "";
        public static string strLogOldfzdx = "";
        public static string strLogNewybdy = "";
        public static string strLogOldybdy = "";
        public static string strLogNewzzsc = "";
        public static string strLogOldzzsc = "";
        public static string strLogNewybdyzz = "";
        public static string strLogOldybdyzz = "";
        public static string strLogNewdyDeath = "";
        public static string strLogOlddyDeath = "";
        public static string strLogNewOutParty = "";
        public static string strLogOldOutParty = "";
        public static string strLogNewzbdz = "";
        public static string strLogOldzbdz = "";
        public static string strLogNewrydc = "";
        public static string strLogOldrydc = "";
        public static string strLogNewdydr = "";
        public static string strLogOlddydr = "";
        public static string strLogNewdygk = "";
        public static string strLogOlddygk = "";

        /// <summary>
        /// Changes only the person's A37 rows marked A3799 = 1. If there is no such row, the UPDATE
        /// affects nothing, and the sync call still runs when A37 has a sync definition.
        /// </summary>
        public static void UpdateA37BS(string personid, string stra37values, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] a37s;
            int i = 0;
            if (stra37values != "")
            {
                strsql = "update A37 set ";

                string[] strcols = stra37values.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    a37s = strcols[i].Split(new char[] { '￡' });
                    strsql = strsql + SqlName(a37s[0]) + "='" + SqlText(a37s[1]) + "',";
                    strLogNewA37 = strLogNewA37 + a37s[0] + "," + a37s[1] + ";";
                }
                // The marker filter matches GetPersonA37, so a row read there is the row updated
                // here.
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "' and A3799=1";
                strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("A37"))
                {
                    SynExecute.executeSyn("A37", "A00", personid, cmd);
                }
            }
        }

        /// <summary>
        /// Changes only rows marked BJJC0999 = 1. Like AddBJJC09, it skips pieces without '￡'.
        /// </summary>
        public static void UpdateBJJC09BS(string personid, string straBJJC09Values, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] BJJC09s;
            int i = 0;
            if (straBJJC09Values != "")
            {
                strsql = "update BJJC09 set ";

                string[] strcols = straBJJC09Values.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    if (strcols[i].IndexOf('￡') == -1)
                    {
                        continue;
                    }
                    BJJC09s = strcols[i].Split(new char[] { '￡' });
                    strsql = strsql + SqlName(BJJC09s[0]) + "='" + SqlText(BJJC09s[1]) + "',";
                    strLogNewBJJC09 = strLogNewBJJC09 + BJJC09s[0] + "," + BJJC09s[1] + ";";
                }
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "' and BJJC0999=1";
                strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("BJJC09"))
                {
                    SynExecute.executeSyn("BJJC09", "A00", personid, cmd);
                }
            }
        }

        /// <summary>
        /// The WHERE clause tests only A00, so the same values go to every A39 row of the person.
        /// </summary>
        public static void UpdateA39(string personid, string stra39values, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] a39s;
            int i = 0;
            if (stra39values != "")
            {
                strsql = "update A39 set ";

                string[] strcols = stra39values.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    a39s = strcols[i].Split(new char[] { '￡' });
                    strsql = strsql + SqlName(a39s[0]) + "='" + SqlText(a39s[1]) + "',";
                    strLogNewA39 = strLogNewA39 + a39s[0] + "," + a39s[1] + ";";
                }
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "'";
                strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("A39"))
                {
                    SynExecute.executeSyn("A39", "A00", personid, cmd);
                }
            }
        }
        /// <summary>
        /// Changes every BJJA99 row of the person. bjja9901 and bjja9914 are stored through
        /// convert(money, ...), which reverses the varchar cast in GetPersonBJJA99.
        /// </summary>
        public static void UpdateBJJA99(string personid, string strbjja99values, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] bjja99s;
            int i = 0;
            if (strbjja99values != "")
            {
                strsql = "update BJJA99 set ";

                string[] strcols = strbjja99values.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    bjja99s = strcols[i].Split(new char[] { '￡' });
                    // Skips a column whose name already appears in the statement text built so
                    // far, so a repeated column keeps its first value. The test is a
                    // case-sensitive substring match on the raw name. The log line below still
                    // records every pair.
                    if (!strsql.Contains(bjja99s[0]))
                    {
                        // Here both money columns are converted, while AddBJJA99 converts only
                        // bjja9901.
                        if (bjja99s[0].ToLower() != "bjja9901" && bjja99s[0].ToLower() != "bjja9914")
                            strsql = strsql + SqlName(bjja99s[0]) + "='" + SqlText(bjja99s[1]) + "',";
                        else
                            strsql = strsql + SqlName(bjja99s[0]) + "=convert(money,'" + SqlText(bjja99s[1]) + "'),";
                    }
                    strLogNewBJJA99 = strLogNewBJJA99 + bjja99s[0] + "," + bjja99s[1] + ";";
                }
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "'";
                strsql = strsql.Replace("'null'", "null");
               DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("BJJA99"))
                {
                    SynExecute.executeSyn("BJJA99", "A00", personid, cmd);
                }
            }
        }
        /// <summary>
        /// Sets the given columns on every BJJA98 row of the person, then runs the BJJA98 sync on
        /// cmd.
        /// </summary>
        public static void UpdateBJJA98(string personid, string strbjja98values, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] bjja98s;
            int i = 0;
            if (strbjja98values != "")
            {
                strsql = "update BJJA98 set ";

                string[] strcols = strbjja98values.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    bjja98s = strcols[i].Split(new char[] { '￡' });
                    strsql = strsql + SqlName(bjja98s[0]) + "='" + SqlText(bjja98s[1]) + "',";
                    strLogNewBJJA98 = strLogNewBJJA98 + bjja98s[0] + "," + bjja98s[1] + ";";
                }
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "'";
                strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("BJJA98"))
                {
                    SynExecute.executeSyn("BJJA98", "A00", personid, cmd);
                }
            }
        }

        /// <summary>
        /// Sets the given columns on every C02 row of the person, then runs the C02 sync on cmd.
        /// </summary>
        public static void UpdateC02(string personid, string strC02Values, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] a99s;
            int i = 0;
            if (strC02Values != "")
            {
                strsql = "update C02 set ";

                string[] strcols = strC02Values.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    a99s = strcols[i].Split(new char[] { '￡' });
                    strsql = strsql + SqlName(a99s[0]) + "='" + SqlText(a99s[1]) + "',";
                    strLogNewC02 = strLogNewC02 + a99s[0] + "," + a99s[1] + ";";
                }
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "'";
                strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("C02"))
                {
                    SynExecute.executeSyn("C02", "A00", personid, cmd);
                }
            }
        }

        /// <summary>
        /// If there are education pairs, they and any degree pairs go into one UPDATE of the row
        /// marked BJJA0812 = 1. With only degree pairs, the update targets the row marked BJJA0834
        /// = 1. This follows AddSuperXueli, which puts both kinds on one row when the education
        /// string is present.
        /// </summary>
        public static void UpdateSuperXueli(string personid, string strsuperxuelivalues, string strsuperxueweivalues, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] superxuelis;
            int i = 0;
            if (strsuperxuelivalues != "")
            {
                strsql = "update BJJA08 set ";

                string[] strcols = strsuperxuelivalues.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    superxuelis = strcols[i].Split(new char[] { '￡' });
                    strsql = strsql + SqlName(superxuelis[0]) + "='" + SqlText(superxuelis[1]) + "',";
                    strLogNewBJJA08 = strLogNewBJJA08 + superxuelis[0] + "," + superxuelis[1] + ";";
                }
                // The degree pairs reuse the superxuelis array variable and are added to the same
                // SET list.
                if (strsuperxueweivalues != "")
                {
                    string[] superxueweis;
                    superxueweis = strsuperxueweivalues.Split(new char[] { 'Ж' });
                    for (i = 0; i < superxueweis.Length; i++)
                    {
                        superxuelis = superxueweis[i].Split(new char[] { '￡' });
                        strsql = strsql + SqlName(superxuelis[0]) + "='" + SqlText(superxuelis[1]) + "',";
                        strLogNewBJJA08 = strLogNewBJJA08 + superxuelis[0] + "," + superxuelis[1] + ";";
                    }
                }
                // Only the BJJA0812 marker is tested here, even when degree pairs are included.
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "' and BJJA0812=1";
                strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("BJJA08"))
                {
                    SynExecute.executeSyn("BJJA08", "A00", personid, cmd);
                }
            }
            else
            {
                // Degree-only path. It works like UpdateSuperXuewei.
                if (strsuperxueweivalues != "")
                {
                    strsql = "update BJJA08 set ";
                    string[] superxueweis;
                    superxueweis = strsuperxueweivalues.Split(new char[] { 'Ж' });
                    for (i = 0; i < superxueweis.Length; i++)
                    {
                        superxuelis= superxueweis[i].Split(new char[] { '￡' });
                        strsql = strsql + SqlName(superxuelis[0]) + "='" + SqlText(superxuelis[1]) + "',";
                        strLogNewBJJA08 = strLogNewBJJA08 + superxuelis[0] + "," + superxuelis[1] + ";";
                    }
                    strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "' and BJJA0834=1";
                    strsql = strsql.Replace("'null'", "null");
                    DataSource.ExecuteNonQuery(strsql, cmd);
                    if (SynExecute.isExistSyn("BJJA08"))
                    {
                        SynExecute.executeSyn("BJJA08", "A00", personid, cmd);
                    }
                }

            }

        }


        /// <summary>
        /// Updates the row marked BJJA0834 = 1 with degree pairs only, then runs the BJJA08 sync on
        /// cmd.
        /// </summary>
        public static void UpdateSuperXuewei(string personid, string strsuperxueweivalues, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] superxueweis;
            int i = 0;
            if (strsuperxueweivalues != "")
            {
                strsql = "update BJJA08 set ";

                string[] strcols = strsuperxueweivalues.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    superxueweis = strcols[i].Split(new char[] { '￡' });
                    strsql = strsql + SqlName(superxueweis[0]) + "='" + SqlText(superxueweis[1]) + "',";
                    strLogNewBJJA08 = strLogNewBJJA08 + superxueweis[0] + "," + superxueweis[1] + ";";
                }
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "' and BJJA0834=1";
                strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("BJJA08"))
                {
                    SynExecute.executeSyn("BJJA08", "A00", personid, cmd);
                }
            }
        }

        /// <summary>
        /// Updates the person's A06 rows marked A0699 = 1, the row AddSuperZhicheng inserts, then
        /// runs the A06 sync on cmd.
        /// </summary>
        public static void UpdateSuperZhicheng(string personid, string strsuperzhichengvalues, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            string[] superzhichengs;
            int i = 0;
            if (strsuperzhichengvalues != "")
            {
                strsql = "update A06 set ";

                string[] strcols = strsuperzhichengvalues.Split(new char[] { 'Ж' });


                for (i = 0; i < strcols.Length; i++)
                {
                    superzhichengs = strcols[i].Split(new char[] { '￡' });
                    strsql = strsql + SqlName(superzhichengs[0]) + "='" + SqlText(superzhichengs[1]) + "',";
                    strLogNewA06 = strLogNewA06 + superzhichengs[0] + "," + superzhichengs[1] + ";";
                }
                strsql = strsql.TrimEnd(new char[] { ',' }) + " where A00='" + SqlText(personid) + "' and A0699=1";
                strsql = strsql.Replace("'null'", "null");
                DataSource.ExecuteNonQuery(strsql, cmd);
                if (SynExecute.isExistSyn("A06"))
                {
                    SynExecute.executeSyn("A06", "A00", personid, cmd);
                }
            }
        }
        #region GetMaxID
        /// <summary>
        /// Returns the person's highest ID in tblName plus one. isNull(max(ID),'0') makes a person
        /// with no rows start at 1; IDs 1, 2 and 5 give 6. tblName is placed in the statement as
        /// given, so it must be a plain table name.
        /// </summary>
        public static int GetMaxID(string tblName, string personid)
        {
            string sql = "";
            DataTable dt;
            int newid = 0;
            sql = "select isNull(max(ID),'0') from " + tblName + " where a00='" + SqlText(personid) + "'";
            dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                // Convert.ToInt32 accepts the scalar whether SQL Server returns it as int or as
                // another numeric type.
                newid = Convert.ToInt32(dt.Rows[0].ItemArray[0]) + 1;
            }
            else
            {
                newid = 1;
            }
            return newid;
        }
        #endregion
        #region IsExistBS1
        /// <summary>
        /// Returns true if the person has at least one row whose fldBS column equals 1. tblName and
        /// fldBS go into the statement without SqlName, so they must be plain identifiers.
        /// </summary>
        public static bool IsExistBS1(string tblName, string fldBS, string personid)
        {
            string strsql = "";
            strsql = "select * from " + tblName + " where " + fldBS + "=1 and a00='" + SqlText(personid) + "'";
            DataTable dt = DataSource.ExecuteQuery(strsql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Counts the person's rows in tblName. count(1) comes back as int in SQL Server, which the
        /// direct cast depends on. This overload passes no command; the next one passes the
        /// caller's cmd to ExecuteScalar.
        /// </summary>
        public static bool IsExistData(string tblName, string personid)
        {
            string strsql = "";
            int dt = 0;
            strsql = "select count(1) from " + tblName + " where a00='" + SqlText(personid) + "'";
            dt = (int)DataSource.ExecuteScalar(strsql);

            if (dt > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool IsExistData(string tblName, string personid, System.Data.SqlClient.SqlCommand cmd)
        {
            string strsql = "";
            int dt = 0;
            strsql = "select count(1) from " + tblName + " where a00='" + SqlText(personid) + "'";
            dt = (int)DataSource.ExecuteScalar(strsql, cmd);
             
            if (dt > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Returns true only if the first A01_Node_R row for this person and node has a PK column
        /// that prints as "True". That is how a .NET bool true converts to text. A null or empty
        /// personID, or no matching row, gives false.
        /// </summary>
        public static bool FlagOfPersonNode(string personID, string nodeid)
        {
            bool flag = false;
            string sql;
            // The ?? turns a null personID into "", so null and empty both skip the query.
            if((personID??"")!="")
            {
                sql = "select * from a01_node_r where a00 = '" + SqlText(personID) + "' and nodeid = '" + SqlText(nodeid) + "'";
                DataTable dt = null;
                DataRow dr = null;
                dt = DataSource.ExecuteQuery(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dr = dt.Rows[0];
                    // ToString of a DBNull gives "", so a NULL PK also yields false.
                    if (dr["PK"].ToString() == "True")
                    {
                        flag =  true;
                    }
                    else
                        flag = false;
                }
            }
            return flag;
        }

        /// <summary>
        /// Removes spaces from the stored A0101 only, so the caller must pass the name without
        /// spaces; a stored "a b" matches "ab". The search covers nodeid itself and any node whose
        /// z_nodetree.parentid is nodeid.
        /// </summary>
        public static Boolean isExistPersonByName(string nodeid, string personname, string personType)
        {
            string sql = "select A01.A00 from a01  inner join A01_Node_R as r on A01.A00 = r.A00  left join z_nodetree as z on r.nodeid = z.nodeid  where replace(A0101,' ','') ='" + SqlText(personname) + "' and BJXA0111 = '" + SqlText(personType) + "' and (r.NodeID ='" + SqlText(nodeid) + "' or z.parentid = '" + SqlText(nodeid) + "' )";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Matches A0184 with spaces removed and leaves out persons whose BJXA0111 is 'P3'. The
        /// overload below requires an exact BJXA0111 instead.
        /// </summary>
        public static Boolean isExistPersonByPersonId(string nodeid, string personId)
        {
            string sql = "select DISTINCT A01.A00 from a01  inner join A01_Node_R as r on A01.A00 = r.A00  left join z_nodetree as z on r.nodeid = z.nodeid  where replace(A0184,' ','') ='" + SqlText(personId) + "' and BJXA0111 <> 'P3' and (r.NodeID ='" + SqlText(nodeid) + "' or z.parentid = '" + SqlText(nodeid) + "' )";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		
        /// <summary>
        /// Same search as the overload above, but limited to one exact BJXA0111 value.
        /// </summary>
        public static Boolean isExistPersonByPersonId(string nodeid, string personId,string personType)
        {
            string sql = "select DISTINCT A01.A00 from a01  inner join A01_Node_R as r on A01.A00 = r.A00  left join z_nodetree as z on r.nodeid = z.nodeid  where replace(A0184,' ','') ='" + SqlText(personId) + "' and BJXA0111 = '" + SqlText(personType) + "' and (r.NodeID ='" + SqlText(nodeid) + "' or z.parentid = '" + SqlText(nodeid) + "' )";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		
        /// <summary>
        /// Same as isExistPersonByName, but leaves out personid so a person's own record does not
        /// count as a duplicate.
        /// </summary>
        public static Boolean isExistPersonByNameexceptself(string nodeid, string personname,string personid,string personType)
        {
            string sql = "select A01.A00 from a01 inner join A01_Node_R as r on A01.A00 = r.A00  left join z_nodetree as z on r.nodeid = z.nodeid  where replace(A0101,' ','') ='" + SqlText(personname) + "' and BJXA0111 = '" + SqlText(personType) + "' and (r.NodeID ='" + SqlText(nodeid) + "' or z.parentid = '" + SqlText(nodeid) + "' ) and A01.A00<>'" + SqlText(personid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		
        /// <summary>
        /// Leaves out personid and any person with BJXA0111 'P3'. A0184 is compared with spaces
        /// removed.
        /// </summary>
        public static Boolean isExistPersonByShenfenIdExcepSelf(string nodeid, string shenfenId, string personid)
        {
            string sql = "select DISTINCT A01.A00 from a01 inner join A01_Node_R as r on A01.A00 = r.A00  left join z_nodetree as z on r.nodeid = z.nodeid  where replace(A0184,' ','') ='" + SqlText(shenfenId) + "' and BJXA0111 <> 'P3' and (r.NodeID ='" + SqlText(nodeid) + "' or z.parentid = '" + SqlText(nodeid) + "' ) and A01.A00<>'" + SqlText(personid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		
        /// <summary>
        /// Same as the overload above, but requires an exact BJXA0111 instead of excluding 'P3'.
        /// </summary>
        public static Boolean isExistPersonByShenfenIdExcepSelf(string nodeid, string shenfenId, string personid, string personType)
        {
            string sql = "select DISTINCT A01.A00 from a01 inner join A01_Node_R as r on A01.A00 = r.A00  left join z_nodetree as z on r.nodeid = z.nodeid  where replace(A0184,' ','') ='" + SqlText(shenfenId) + "' and BJXA0111 = '" + SqlText(personType) + "' and (r.NodeID ='" + SqlText(nodeid) + "' or z.parentid = '" + SqlText(nodeid) + "' ) and A01.A00<>'" + SqlText(personid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		
        /// <summary>
        /// Returns A00, name, the GB22611 caption as A0104, and A0107 as yyyy-mm-dd, which is style
        /// 21 cut to ten characters. The matches are the same ones isExistPersonByName tests. There
        /// is no DISTINCT, so a person linked to several matching nodes appears once per link.
        /// </summary>
        public static DataTable GetPersonByName(string nodeid, string personname,string personType)
        {
            string sql = "select A01.A00,A0101,GB22611.Dmcpt as A0104,convert(varchar(10),A0107,21) as A0107 from a01 inner join A01_Node_R as r on A01.A00 = r.A00  left join z_nodetree as z on r.nodeid = z.nodeid  left join GB22611 on A01.A0104 = GB22611.Dmcod  where replace(A0101,' ','') ='" + SqlText(personname) + "' and BJXA0111 = '" + SqlText(personType) + "' and (r.NodeID ='" + SqlText(nodeid) + "' or z.parentid = '" + SqlText(nodeid) + "' )";
            DataTable table = DataSource.ExecuteQuery(sql);
            return table;
        }

        /// <summary>
        /// Same columns and matching as GetPersonByName, without the row for personid.
        /// </summary>
        public static DataTable GetPersonByNameExceptself(string nodeid, string personname,string personid, string personType)
        {
            string sql = "select A01.A00,A0101,GB22611.Dmcpt as A0104,convert(varchar(10),A0107,21) as A0107 from a01 inner join A01_Node_R as r on A01.A00 = r.A00  left join z_nodetree as z on r.nodeid = z.nodeid  left join GB22611 on A01.A0104 = GB22611.Dmcod where replace(A0101,' ','') ='" + SqlText(personname) + "' and BJXA0111 = '" + SqlText(personType) + "' and (r.NodeID ='" + SqlText(nodeid) + "' or z.parentid = '" + SqlText(nodeid) + "' ) and A01.A00<>'" + SqlText(personid) + "'";
            DataTable table = DataSource.ExecuteQuery(sql);
            return table;
        }

        /// <summary>
        /// 转义SQL字符串字面量中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubling turns a'b into a''b, which SQL Server reads back as a'b inside quotes. A
            // null stays null, and C# concatenation treats it as empty, so the literal becomes ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将列名作为SQL标识符引用
        /// </summary>
        private static string SqlName(string name)
        {
            // Trims the name, doubles any ], and wraps it in brackets: " A0101 " becomes [A0101]
            // and a]b becomes [a]]b]. A null name gives [].
            return "[" + (name ?? "").Trim().Replace("]", "]]") + "]";
        }
    }
}
