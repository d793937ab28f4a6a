/*
 * Reads organisation records from the d01, Partymana and Partymana_hiber tables, where
 * Partymana_hiber links each organisation to parents at several dmparentlev values. Most methods
 * build SQL text with quotes doubled by SqlEscape and pass it to DataSource. Several also read
 * Session["NODE_ID"] to limit or mark results against the current node. GetBelowOrgan walks the
 * tree by calling GetD01sByParent repeatedly, and ExDoOrganID uses it to flatten chosen
 * organisations and their descendants into one comma list. GetAllIDsUnder and SetImportIDs instead
 * refill temp tables through parameterised commands, with ParamList building the placeholders.
 */
using System;
using System.Data;
using System.Collections;



namespace SolraDex.DataMove.Data
{

    /// <summary>
    /// 单位列表
    /// </summary>
    public class D01
    {
        #region 属性
        /// <summary>
        /// Code and caption start as empty strings; the other fields stay null or 0 until set.
        /// </summary>
        private string dmcod="";
        private string dmcpt="";
        private string parentID;
        private string dmLevCod;
        private int dmParentLev;

        public string Dmcod
    {
        get { return dmcod; }
        set { dmcod = value; }
    }

        public string Dmcpt
        {
            get { return dmcpt; }
            set { dmcpt = value; }
        }

        public string ParentID
        {
            get { return parentID; }
            set { parentID = value; }
        }

        public string DmLevCod
    {
        get { return dmLevCod; }
        set { dmLevCod = value; }
    }
        public int DmParentLev
        {
            get { return dmParentLev; }
            set { dmParentLev = value; }
        }
        private  string hasChild;

        /// <summary>
        /// Kept as text; the hasChild column that the queries return is numeric, and GetBelowOrgan
        /// parses it with Convert.ToInt16.
        /// </summary>
        public string HasChild
    {
        get { return hasChild; }
        set { hasChild = value; }
    }

        #endregion

        #region 静态方法
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlEscape(string value)
        {
            // Doubles every single quote, so a'b becomes a''b and stays inside one SQL string
            // literal; null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 取得单位信息，通过ID串
        /// </summary>
        /// <returns></returns>
        public static DataTable GetD01sByOrgan(string organIDs)
        {
            // Splitting an empty string still yields one empty element, so the emptiness check
            // below, not block.Length, decides whether a query runs.
            string[] block = (organIDs ?? "").Split(',');
            if (organIDs != null && organIDs != "")
            {
                string strWhere = "";
                for (int i = 0; i < block.Length; i++)
                {
                    // Ids are quoted without trimming, so "a, b" yields 'a',' b' and the second id
                    // will not match a stored code.
                    strWhere += "'" + SqlEscape(block[i].ToString()) + "',";
                }
                // The loop always runs at least once, so a trailing comma is always present here
                // and is cut off.
                if (strWhere.IndexOf(',') > -1)
                {
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                }
                // Matches the listed organisations themselves plus every organisation whose
                // Partymana_hiber parent is one of them, at any dmparentlev.
                string strSql = "  select * from d01 where d00 in (" + strWhere + ") or " +
                       " d00 in (select dmcod from partymana_hiber " +
                       " where " +
                       "   dmParentcod in (" + strWhere + "))"
                    ;
                return DataSource.ExecuteQuery(strSql);
            }
            else
            {
                // Null or empty input gives null rather than an empty table, so callers must check
                // before reading Rows.
                return null;
            }
        }

        /// <summary>
        /// 取得单位信息，通过parentID
        ///
        /// </summary>
        /// <returns></returns>
        public static DataTable GetD01sByParent(string parentID)
        {

            // Returns the distinct level 0 or 1 children of parentID, with hasChild from
            // dbo.OrganhasChild for the session node. It needs an HTTP context with NODE_ID in
            // session, otherwise ToString on null throws. dmparentcod comes from every level 0/1
            // link of the child, so a child with two such parents appears twice.
            string strSql = "  select distinct Partymana.dmcod,Partymana.dmcpt " +
                    "     ,Partymana_hiber.dmparentcod,Partymana.DmLevCod" +
                    ",dbo.OrganhasChild('" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() +"'" +
                    ",Partymana.dmcod) as hasChild"+
                    "   from Partymana" +
                    "   inner join Partymana_hiber on Partymana_hiber.dmcod=Partymana.dmcod" +
                    "   and (dmparentlev=1 or  dmparentlev=0)" +
                    "   where " +
                    "  Partymana.dmcod in (select dmcod " +
                    "  from Partymana_hiber" +
                    "    where" +
                    "   (dmparentlev=0 or dmparentlev=1  )" +
                    "   and" +
                    "   dmparentcod  ='" + SqlEscape(parentID) + "')" +
                    "  ";
            return DataSource.ExecuteQuery(strSql);

        }
        /// <summary>
        /// 取得单位信息，通过parentID
        /// 同时包含、可下层节点为false信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetD01sByParentContainCanHaveNextLevel(string parentID)
        {

            // Same shape as GetD01sByParent, but the inner joins keep only organisations in d01
            // that are tied to the session node in d01_node_r. CanHaveNextLevel is 'false' for
            // D0121 values 631 and 632 and 'true' for anything else, including null.
            string strSql = "  select distinct Partymana.dmcod,Partymana.dmcpt " +
                    " ,case D0121 when '631' then 'false' when '632' then 'false' else  " +
                    " 'true' " +
                    " END AS CanHaveNextLevel " +
                    "     ,Partymana_hiber.dmparentcod,Partymana.DmLevCod" +
                    ",dbo.OrganhasChild('" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() +"'" +
                    ",Partymana.dmcod) as hasChild"+
                    "   from Partymana" +
                    "     inner join d01 on d01.d00=partymana.dmcod" +
                    "     inner join d01_node_r on d01.d00=d01_node_r.d00 and nodeid ='"+ System.Web.HttpContext.Current.Session["NODE_ID"].ToString() +"'" +
                    "   inner join Partymana_hiber on Partymana_hiber.dmcod=Partymana.dmcod" +
                    "   and (dmparentlev=1 or  dmparentlev=0)" +
                    "   where " +
                    "  Partymana.dmcod in (select dmcod " +
                    "  from Partymana_hiber" +
                    "    where" +
                    "   (dmparentlev=0 or dmparentlev=1  )" +
                    "   and" +
                    "   dmparentcod  ='" + SqlEscape(parentID) + "')" +
                    "  ";
            return DataSource.ExecuteQuery(strSql);

        }
        /// <summary>
        /// 根据GUID取得单位名称
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string GetOrganName(string guid)
        {
            // Appending "" turns a null scalar into an empty string; a DBNull result also gives
            // empty text.
            return DataSource.ExecuteScalar("select d0104 from d01 where d00='" + SqlEscape(guid) + "'") + "";
        }

        public static string getOrganAgentSql(string Orga)
        {

            string strda = "";
            // Empty or null input falls back to a fixed id list, so the generated IN clauses are
            // never empty.
            if (Orga == "" || Orga==null)
            {
                strda = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                // Orga is pasted into the IN lists as given, so the caller must pass quoted,
                // comma-separated ids such as 'a','b'.
                strda = Orga;
            }

            // Builds SQL but does not run it. The first union branch takes listed organisations
            // whose level 0/1 parent is outside the list and reports them with a constant parent
            // code. The second keeps the real parent when that parent is listed. A left join to
            // distinct d01_b01_r pairs gives one row per b00 value.
            string huo =
" select a.dmparentcod ,d01.* " +
" ,dbralation.b00 as [单位ID],DmLevCod ,inpfrq  from " +
" (select d01.d00,'00000000-0000-0000-0000-000000000000' as dmparentcod " +
"    ,partymana.DmLevCod  ,partymana.inpfrq  from" +
"   d01 inner join partymana on partymana.dmcod=d01.d00 " +
" inner join partymana_hiber " +
"   on partymana_hiber.dmcod = d01.d00" +
"   and (dmparentlev=0 or dmparentlev=1 )" +
"   where (d00 in (" + strda + ") " +
" ) " +
"   and dmparentcod not in (  select d00 from " +
"   d01 where " +
"   d00 in (" + strda + ") ) union" +
" " +
" select d01.d00,dmparentcod  " +
" ,partymana.DmLevCod  ,partymana.inpfrq  from" +
" d01 inner join partymana on partymana.dmcod=d01.d00" +
"     inner join partymana_hiber" +
"   on partymana_hiber.dmcod = d01.d00" +
"   and (dmparentlev=0 or dmparentlev=1 )" +
"   where (d00 in (" + strda + ") " +
"  )" +
"   and dmparentcod  in (  select d00 from " +
"   d01 where d00 in (" + strda + ") ) " +
" ) " +
" a" +
" inner join d01 on d01.d00=a.d00" +
"   left join (select distinct d00,b00 from d01_b01_r )  " +
" dbralation on dbralation.d00=d01.d00 ";
            return huo;

        }
        /// <summary>
        /// 取得该GUID最上层的存在于当前节点的GUID
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string GetOrganTopNodeGuid(string guid)
        {
            // The inner join keeps only links of organisations tied to a node. Sorting by
            // dmparentlev descending puts the link with the highest level in row 0, and only that
            // row is examined.
            DataTable dt = DataSource.ExecuteQuery("select * ,d01_node_r.nodeid from " +
                " Partymana_hiber inner join d01_node_r on   d01_node_r.d00=Partymana_hiber.dmcod where  Partymana_hiber.dmcod='" +
                SqlEscape(guid) + "' order by Partymana_hiber.dmparentlev desc");
            if (dt.Rows.Count == 0)
            {
                // The text "false" marks a guid with no node-linked rows; "NOTNODE" below is a
                // second sentinel, so callers compare strings.
                return "false";
            }
            else
            {
                if (
                    dt.Rows[0]["nodeid"].ToString().Trim().Length>0)
                {
                    // The stored nodeid is trimmed and compared case-insensitively; the session
                    // value is upper-cased but not trimmed.
                    if (dt.Rows[0]["nodeid"].ToString().Trim().ToUpper() ==
                        System.Web.HttpContext.Current.Session["NODE_ID"].ToString().ToUpper())
                    {
                        return dt.Rows[0]["dmparentcod"].ToString();
                    }

                    else
                    {
                        // When the nodes differ, dbo.IsParentChildNode must return 1 for the
                        // parent code to be returned; a non-numeric scalar makes Convert.ToInt16
                        // throw.
                        if (
                            Convert.ToInt16(DataMove.Data.DataSource.ExecuteScalar("select  dbo.IsParentChildNode('" + System
                                .Web.HttpContext.Current.Session["NODE_ID"]
                            .ToString() + "','" + dt.Rows[0]["nodeid"].ToString() + "')")) == 1)
                        {
                            return dt.Rows[0]["dmparentcod"].ToString();
                        }

                        else
                        {
                            return "NOTNODE";
                        }

                    }

                }
                else
                {

                    // A blank nodeid is accepted without any node check.
                    return dt.Rows[0]["dmparentcod"].ToString();
                }
            }
        }

        /// <summary>
        /// 迭代获取OrganID所包含的下级所有单位
        /// </summary>
        /// <param name="al"></param>
        /// <param name="OrganID"></param>
        public static void GetBelowOrgan(ref ArrayList al, string OrganID)
        {
            // Depth-first, one query per visited organisation; al collects upper-cased, trimmed
            // codes shared across all recursive calls.
            DataTable dt1 = GetD01sByParent(OrganID);
            if (dt1.Rows.Count > 0)
            {
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    
                    // Normalising case lets duplicates be found regardless of case. Only the add
                    // is skipped for a duplicate; the descent below still runs.
                    if (!al.Contains(dt1.Rows[i]["dmcod"].ToString().ToUpper().Trim()))
                    {
                        al.Add( dt1.Rows[i]["dmcod"].ToString().ToUpper().Trim());
                    }

                    // hasChild must parse as an Int16, so an empty value throws FormatException.
                    if(Convert.ToInt16(dt1.Rows[i]["hasChild"].ToString() )> 0)
                    {
                        GetBelowOrgan(ref al, dt1.Rows[i]["dmcod"].ToString().ToUpper().Trim());
                    }
                }
            }

        }
        
        
        /// <summary>
        /// 将本身生成新的SQL，去掉所属下级的组织ID，这样查询出来的数据不重复
        /// </summary>
        /// <param name="OrganIDs"></param>
        /// <param name="OrganIDsThenBelow"></param>
        /// <returns></returns>
        public static string ExDoOrganID(string OrganIDs,string OrganIDsThenBelow)
        {
            ArrayList al = new ArrayList();
            string strRet = "";

            CommonsMethod.GetLastSignDelete(ref OrganIDs, ",");
            CommonsMethod.GetLastSignDelete(ref OrganIDsThenBelow, ",");

            if (OrganIDs.Trim().Length > 0)
            {
                
                // These ids are added without a Contains check, so a repeated id stays repeated.
                // Descendants are only appended after them.
                for (int i = 0; i < OrganIDs.Split(',').Length; i++)
                {
                    //首先添加，然后保证顺序
                    al.Add( OrganIDs.Split(',')[i].ToString().ToUpper().Trim());
                }
            }
            if (OrganIDsThenBelow.Trim().Length > 0)
            {
                for (int i = 0; i < OrganIDsThenBelow.Split(',').Length; i++)
                {
                    // Each then-below id is added even if already present, followed by its unseen
                    // descendants. For example, OrganIDs "A" and OrganIDsThenBelow "b" with
                    // children C and D give "A,B,C,D".
                    al.Add(OrganIDsThenBelow.Split(',')[i].ToString().ToUpper().Trim());
                    GetBelowOrgan(ref al, OrganIDsThenBelow.Split(',')[i].ToString().ToUpper().Trim());//所有的子机构
                }
            }
            // The loop leaves a comma after the last id, which the call below is given to remove.
            for (int i = 0; i < al.Count; i++)
            {
                strRet += al[i].ToString() + ",";
            }

            CommonsMethod.GetLastSignDelete(ref strRet, ",");
            return strRet;
        }

        #endregion
        /// <summary>
        /// Fills DataExport_D01_temp with the organisations in ids, and for idsThen each one with
        /// every organisation below it (partymana_hiber). Its callers in 046 (export scope counts)
        /// then read the table.
        /// </summary>
        public static void GetAllIDsUnder(string ids, string idsThen)
        {
            // Both lists share one parameter list, so their placeholder numbers never collide.
            System.Collections.Generic.List<System.Data.SqlClient.SqlParameter> ps = new System.Collections.Generic.List<System.Data.SqlClient.SqlParameter>();
            // An empty list becomes '' and the IN clause simply matches nothing.
            string inIds = ParamList("i", ids, ps), inThen = ParamList("t", idsThen, ps);
            // Runs as one batch that empties the table, then inserts each listed id found in
            // partymana. It also adds every partymana_hiber child of the then-ids at any level;
            // distinct removes repeats.
            string sql = "delete from DataExport_D01_temp; insert into DataExport_D01_temp (Dmcod) select distinct a.dmcod from ("
                + " select dmcod from partymana where dmcod in (" + inIds + ") or dmcod in (" + inThen + ")"
                + " union select dmcod from partymana_hiber where dmparentcod in (" + inThen + ")) a";
            // The connection string is read from the DBConStr app setting on every call.
            SolraDex.BAP.Util.SqlHelper.ExecuteNonQuery(System.Configuration.ConfigurationManager.AppSettings["DBConStr"], CommandType.Text, sql, ps.ToArray());
        }

        /// <summary>
        /// Fills DataImport_D01_Temp with the organisations an import takes in: each id of the
        /// comma-separated list, a new one given as "id>parent" by its id. The import log
        /// (ImportDataLogAction) counts their members and records them.
        /// </summary>
        public static void SetImportIDs(string ids)
        {
            string conn = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
            // The table is cleared first, then each organisation is inserted by its own command.
            SolraDex.BAP.Util.SqlHelper.ExecuteNonQuery(conn, CommandType.Text, "delete from DataImport_D01_Temp");
            ArrayList added = new ArrayList();
            foreach (string id in (ids ?? "").Split(','))
            {
                // Only the text before '>' is kept, so "X > P" stores "X"; an entry without '>' is
                // used whole.
                string d00 = id.Split('>')[0].Trim();
                // Duplicates are found case-insensitively, but the stored value keeps its original
                // case.
                if (d00 == "" || added.Contains(d00.ToUpper())) continue;
                added.Add(d00.ToUpper());
                SolraDex.BAP.Util.SqlHelper.ExecuteNonQuery(conn, CommandType.Text, "insert into DataImport_D01_Temp (D00) values (@d00)", new System.Data.SqlClient.SqlParameter("@d00", d00));
            }
        }

        /// <summary>"@p0,@p1,…" for the comma-separated ids (added to ps), or "''" when there are none.</summary>
        internal static string ParamList(string prefix, string ids, System.Collections.Generic.List<System.Data.SqlClient.SqlParameter> ps)
        {
            string list = "";
            foreach (string id in (ids ?? "").Split(','))
            {
                // Blank entries are skipped, so "a,,b" yields two parameters.
                if (id.Trim() == "") continue;
                // Numbering uses ps.Count, not a per-prefix counter: after "a,b" under prefix i,
                // the first t parameter is @t2.
                string name = "@" + prefix + ps.Count;
                ps.Add(new System.Data.SqlClient.SqlParameter(name, id.Trim()));
                list += (list == "" ? "" : ",") + name;
            }
            // Returning '' keeps "in ()" out of the SQL, which would not parse.
            return list == "" ? "''" : list;
        }

        #region 构造方法
        /// <summary>
        /// Parameterless, so instances are filled through the properties after construction.
        /// </summary>
        public D01()
        {
        }
        #endregion

    }
}
