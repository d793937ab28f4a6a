/*
 * Builds SQL text that selects person rows from the A01 table, joined to code tables (GB22611,
 * ZB80, PartyMana, jb007, GB4762) for display names. The filters are all spliced into the text.
 * Most methods only return the SQL string; GetA01sByOrgan also runs its query through
 * DataSource.ExecuteQuery and returns the DataTable. Filters come in three forms: caller-built
 * quoted IN lists, a raw where-clause fragment, or the NODE_ID value of the current web session.
 * The NODE_ID methods need a live HttpContext whose session holds that key, because ToString on a
 * missing value throws. The transfer queries share one set of Chinese column aliases and mostly
 * order by the organisation-name alias.
 */
using System;
using System.Linq;
using System.Data;
using System.Web;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// All members are static and keep no state between calls, so each method can be called on its
    /// own in any order.
    /// </summary>
    public class A01
    {

        /// <summary>
        /// SQL giving six (name, count) rows for the people whose organisation (BJXA0112) is in
        /// organSql: personCount, then one per category BJXA0111 P1..P5. Its callers in 046 put each
        /// row into the view context by name.
        /// </summary>
        public static string getPersonCount(string organSql)
        {
            // All six selects share this from/where text, and organSql goes in verbatim between
            // the brackets. It must already be a comma-separated list of quoted values or a
            // subquery.
            string from = " from A01 where BJXA0112 in (" + organSql + ")";
            string sql = "select 'personCount' as name, count(*) as cnt" + from;
            // Each pass adds a branch with one more category filter. For example, i = 3 gives
            // "union all select 'P3', count(*) from A01 where BJXA0112 in (...) and BJXA0111 =
            // 'P3'". The branches take their column names, name and cnt, from the first select.
            for (int i = 1; i <= 5; i++)
                sql += " union all select 'P" + i + "', count(*)" + from + " and BJXA0111 = 'P" + i + "'";
            return sql;
        }

        /// <summary>
        /// organIDs is a raw comma-separated list of organisation codes, and type is an optional
        /// BJXA0111 value. The method returns null when organIDs is null or empty; otherwise it
        /// returns the rows of the query.
        /// </summary>
        public static DataTable GetA01sByOrgan(string organIDs,string type)
        {
            string items = organIDs;
            // The ?? "" stops Split from throwing on null. The null case still returns null
            // through the check below.
            string[] o_items = (items ?? "").Split(',');//要查得党组织

            // The " 1=1 " default keeps "where <type> and (...)" valid when no type is given.
            // Null, empty and whitespace-only types all count as no filter.
            string strType = " 1=1 ";
            //类型查询
            if (type == null || type.Trim() == "")
            {
            }
            else {
                // Single quotes in the type are doubled so the value stays inside its SQL literal.
                strType = "    A01.BJXA0111 = '"+ type.Replace("'", "''") +"'    ";
            }

            if (organIDs != null && organIDs != "")
            {
                string map_strs = "";
                //将选择的单位组织用，分割
                for (int s = 0; s < o_items.Length; s++)
                {
                    // Items are not trimmed, so "x, y" becomes "'x',' y'," with the leading space
                    // kept inside the second literal.
                    map_strs += "'" + o_items[s].ToString().Replace("'", "''") + "',";
                }
                // Split always yields at least one element, so the built list always ends in a
                // comma; this removes it. For example, "'x','y'," becomes "'x','y'".
                if (map_strs.IndexOf(',') > -1)
                {
                    map_strs = map_strs.Substring(0, map_strs.Length - 1);
                }
                // A person matches when their BJXA0112 is one of the chosen codes, or is a code
                // whose dmParentcod in partymana_hiber is one of them. The single subquery reaches
                // only that one level of children. distinct drops duplicate rows that the joins
                // could produce.
                string sql = @"  Select distinct A01.A00 as [编码],   A01.A0101 as [姓名],   GB22611_A0104.DmCpt as [性别],   CONVERT(varchar(10),A0107, 20) as [出生日期],   GB4762.dmcpt as [政治面貌]  ,     PartyMana_BJXA0112.DmCpt as [党组织名称] ,ZB80_BJXA0101.DmCpt as [工作岗位] From A01      left join  GB4762  on GB4762.dmcod=a01.A0141     Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104     Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101     Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112         where    " + strType + "    and (a01.BJXA0112 in (" + map_strs + ")      or a01.BJXA0112 in (select dmcod from partymana_hiber  where    dmParentcod in (" + map_strs + ")) )      Order By [党组织名称] ";
               
                return DataSource.ExecuteQuery(sql);
            }
            return null;
        }


        /// <summary>
        /// 获取一般历史原因个人代转转出SQL
        /// </summary>
        /// <param name="per"></param>
        /// <returns></returns>
        public static string getPersonAgentSql(string per)
        {
            string personCondition = "";
            // For null or empty per, a fixed quoted id takes its place, so the SQL reads "a00 in
            // ('...')" rather than "in ()", which SQL Server rejects as a syntax error. Otherwise
            // per must already be a comma-separated list of quoted A00 values.
            if (per == "" ||per== null)
            {
                personCondition = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                personCondition = per;
            }
            // Unlike the other transfer queries here except the two GB ones, this select also
            // returns BJXA0118 and a0157b. The processing-office column is always an empty string.
            string sql = @"  Select distinct A01.A00 as [编码],   A01.A0101 as [姓名],   GB22611_A0104.DmCpt as [性别],   CONVERT(varchar(10),A0107, 20) as [出生日期],    ZB80_BJXA0101.DmCpt as [工作岗位],     PartyMana_BJXA0112.DmCpt as [原党组织名称]  ,A01.BJXA0112 ,A01.BJXA0111,jb007.dmcpt as [党员管理分类], A01.BJXA0109 as [干部类别代码],  A01.BJXA0110 as [人员管理分类代码],    '' as [人员所属管理处室代码]  , a01.BJXA0118 as [主要任职单位代码],a01.a0157b as [人事关系所在单位代码]  From A01         Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104   left join jb007 on jb007.dmcod=A01.bjxa0111    Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101     Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112         where       a00 in ("+ personCondition + ")       Order By [原党组织名称] ";

            return sql;

        }

        public static string getPersonAgentSqlInnerJoin(string per)
        {
          
            // per is spliced between the last join and Order By with nothing added. The caller
            // must pass a whole clause that starts with where, or an empty string, which returns
            // every A01 row.
            string sql = @"  Select distinct A01.A00 as [编码],   A01.A0101 as [姓名],   GB22611_A0104.DmCpt as [性别],   CONVERT(varchar(10),A0107, 20) as [出生日期],    ZB80_BJXA0101.DmCpt as [工作岗位],     PartyMana_BJXA0112.DmCpt as [原党组织名称]  ,A01.BJXA0112 ,A01.BJXA0111,jb007.dmcpt as [党员管理分类], A01.BJXA0109 as [干部类别代码],  A01.BJXA0110 as [人员管理分类代码],    '' as [人员所属管理处室代码]   From A01         Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104   left join jb007 on jb007.dmcod=A01.bjxa0111    Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101     Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112      "+ per + "     Order By [原党组织名称] ";

            return sql;

        }



        public static string getPersonAgentSqlWithOutPerson(string Organ)
        {
            string OrganCondition = "";
            // Organ is a quoted, comma-separated list of BJXA0112 codes. Null or empty falls back
            // to the same fixed quoted id so the IN list is never empty.
            if (Organ == "" || Organ == null)
            {
                OrganCondition = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                OrganCondition = Organ;
            }
            string sql = @"  Select distinct A01.A00 as [编码],   A01.A0101 as [姓名],   GB22611_A0104.DmCpt as [性别],   CONVERT(varchar(10),A0107, 20) as [出生日期],    ZB80_BJXA0101.DmCpt as [工作岗位],     PartyMana_BJXA0112.DmCpt as [原党组织名称]  ,A01.BJXA0112 ,A01.BJXA0111,jb007.dmcpt as [党员管理分类], A01.BJXA0109 as [干部类别代码],  A01.BJXA0110 as [人员管理分类代码],    '' as [人员所属管理处室代码]   From A01         Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104   left join jb007 on jb007.dmcod=A01.bjxa0111    Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101     Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112         where       (a01.BJXA0112 in (" + OrganCondition + @")        )      Order By [原党组织名称] ";

            return sql;

        }

        /// <summary>
        /// 备份数据转出，不转出处理信息库里面没有的人员信息
        /// </summary>
        /// <param name="flag">0：当单位上有处理信息库的数据时，不转出该组织下的全部人员；1：转出所有在单位上的人员</param>
        /// <returns></returns>
        public static string getPersonAgentSqlWithOutPersonForPinKun(string flag)
        {
            // The session NODE_ID is read twice and has its quotes doubled. It limits people to
            // d01 organisations tied to that node, directly or through a node for which
            // dbo.IsParentChildNode returns 1. The inner join on BJJA90 keeps only people with a
            // BJJA90 row where BJJA9014 = 1 and category P1. flag is spliced unquoted, so it must
            // be numeric text such as "0" or "1".
            string sql = @"  Select distinct A01.A00 as [编码],   A01.A0101 as [姓名],   GB22611_A0104.DmCpt as [性别],   CONVERT(varchar(10),A0107, 20) as [出生日期],    ZB80_BJXA0101.DmCpt as [工作岗位],     PartyMana_BJXA0112.DmCpt as [原党组织名称]  ,A01.BJXA0112 ,A01.BJXA0111,jb007.dmcpt as [党员管理分类], A01.BJXA0109 as [干部类别代码],  A01.BJXA0110 as [人员管理分类代码],    '' as [人员所属管理处室代码]   From A01         Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104   left join jb007 on jb007.dmcod=A01.bjxa0111    Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101     Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112      inner join BJJA90 on BJJA90.a00=a01.a00    where       (a01.BJXA0112 in (select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00  where ( d01_node_r.nodeid='" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString().Replace("'", "''") + "' or dbo.IsParentChildNode('" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString().Replace("'", "''") + "' ,d01_node_r.NodeID) = 1))        )  and A01.BJXA0111 = 'P1' and BJJA90.BJJA9014 = 1  and BJJA90.BJJA9017 = " + flag + "       Order By [原党组织名称] ";

            return sql;
        }

        /// <summary>
        /// 中层干部统计表显示异常，生产环境中有遗留的已不存在的组织中的人员
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public static string getPersonAgentSqlWithOutPersonForLiuchu(string flag)
        {
            // The inner join on bjja95 with bjja9521 null keeps only people who have such an open
            // bjja95 row. The node scope and the P1 filter are the same as in the previous method.
            string sql = @"  Select distinct A01.A00 as [编码],   A01.A0101 as [姓名],   GB22611_A0104.DmCpt as [性别],   CONVERT(varchar(10),A0107, 20) as [出生日期],    ZB80_BJXA0101.DmCpt as [工作岗位],     PartyMana_BJXA0112.DmCpt as [原党组织名称]  ,A01.BJXA0112 ,A01.BJXA0111,jb007.dmcpt as [党员管理分类], A01.BJXA0109 as [干部类别代码],  A01.BJXA0110 as [人员管理分类代码],    '' as [人员所属管理处室代码]   From A01    inner join bjja95  on a01.A00 = bjja95.A00 and bjja9521 is  null     Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104   left join jb007 on jb007.dmcod=A01.bjxa0111    Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101     Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112    where       (a01.BJXA0112 in (select distinct d01.d00 from d01 inner join d01_node_r on d01_node_r.d00=d01.d00  where ( d01_node_r.nodeid='" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString().Replace("'", "''") + "' or dbo.IsParentChildNode('" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString().Replace("'", "''") + "' ,d01_node_r.NodeID) = 1))        )  and A01.BJXA0111 = 'P1'      Order By [原党组织名称] ";

            return sql;
        }

        /// <summary>
        /// 干部人事关系转出SQL，该查询将个人自定义的党组织属性和人员使用类型信息进行转出
        /// </summary>
        /// <param name="per"></param>
        /// <returns></returns>
        public static string getGBPersonAgentSql(string per)
        {
            string personCondition = "";
            if (per == "" || per == null)
            {
                personCondition = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                personCondition = per;
            }
            string node = HttpContext.Current.Session["NODE_ID"].ToString();
            // Same filter and null fallback as getPersonAgentSql. Rows are ordered by organisation
            // name and then by person name, so people within one organisation come out in name
            // order.
            string sql = @" Select distinct A01.A00 as [编码], A01.A0101 as [姓名],  GB22611_A0104.DmCpt as [性别],  CONVERT(varchar(10),A0107, 20) as [出生日期], ZB80_BJXA0101.DmCpt as [工作岗位],   PartyMana_BJXA0112.DmCpt as [原党组织名称]  , A01.BJXA0112, A01.BJXA0111, jb007.dmcpt as [党员管理分类] ,     A01.BJXA0109 as [干部类别代码], A01.BJXA0110 as [人员管理分类代码], '' as [人员所属管理处室代码],   a01.BJXA0118 as [主要任职单位代码],a01.a0157b as [人事关系所在单位代码]  From A01     Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104    left join jb007 on jb007.dmcod=A01.bjxa0111     Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101     Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112   where a01.a00 in (" + personCondition + @")  Order By [原党组织名称],[姓名]";

            return sql;
        }


        /// <summary>
        /// 异地干部转出SQL，该查询将个人自定义的党组织属性和人员使用类型信息进行转出
        /// </summary>
        /// <param name="per"></param>
        /// <returns></returns>
        public static string getGBPersonAgentSqlForRemote(string per)
        {
            string personCondition = "";
            if (per == "" || per == null)
            {
                personCondition = "'ddddaabc-154e-4c8c-b3da-fcda253fa1ce'";
            }
            else
            {
                personCondition = per;
            }
            string node = HttpContext.Current.Session["NODE_ID"].ToString();
            // For each person, the tcs subquery joins their A01_JB01_r dmcod values, each followed
            // by '|', through FOR XML PATH(''). The case expression then drops the trailing
            // separator: codes a and b give "a|b|" and then "a|b", while a person with no codes
            // gets ''. The literal has no braces other than the two {0} placeholders, so
            // string.Format can parse it.
            string sql = @" Select distinct A01.A00 as [编码], A01.A0101 as [姓名], 
                        GB22611_A0104.DmCpt as [性别],  CONVERT(varchar(10),A0107, 20) as [出生日期],
                         ZB80_BJXA0101.DmCpt as [工作岗位],   PartyMana_BJXA0112.DmCpt as [原党组织名称]  ,
                         A01.BJXA0112, A01.BJXA0111, jb007.dmcpt as [党员管理分类] ,    
                         A01.BJXA0109 as [干部类别代码], A01.BJXA0110 as [人员管理分类代码],
                         (case when isnull(tcs.csval,'')='' then '' else left(tcs.csval,len(tcs.csval)-1) end) as [人员所属管理处室代码],  
                         a01.BJXA0118 as [主要任职单位代码],a01.a0157b as [人事关系所在单位代码] 
                         From A01    
                         Left Outer Join GB22611 as GB22611_A0104 on GB22611_A0104.Dmcod=A01.A0104   
                         left join jb007 on jb007.dmcod=A01.bjxa0111   
                         Left Outer Join ZB80 as ZB80_BJXA0101 on ZB80_BJXA0101.Dmcod=A01.BJXA0101    
                         Left Outer Join PartyMana as PartyMana_BJXA0112 on PartyMana_BJXA0112.Dmcod=A01.BJXA0112  
                         left join (
                            select cs.a00, [csval]=(  
                            select ar.dmcod +'|' from A01_JB01_r  ar 
                            where cs.a00 = ar.a00 for xml path('') ) from a01 cs   where cs.a00 in ({0}) 
                         ) tcs on tcs.a00=a01.a00
                         where a01.a00 in ({0}) 
                         Order By [原党组织名称],[姓名]";
            // Both {0} placeholders, in the tcs subquery and in the outer where, receive the same
            // personCondition, so the two filters always match the same people.
            sql = string.Format(sql, personCondition);
            return sql;
        }

    }
}
