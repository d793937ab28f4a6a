/*
 * Builds SQL text for a unit tree, one level at a time. treeGetSubNode reads a node constant for
 * the current node and, by whether it is "1" or "0", picks a builder for the requested node type.
 * Each builder selects from B01, zb02 and zb02_hiber, limited to the units returned by
 * UserRight.GetUnitRight. A haschild flag comes from a left join on a child-count query. Only the
 * constant lookup runs here; the caller executes the returned text, and every builder orders by
 * InpFrq.
 */
using System;
using System.Web;


using SolraDex.GBXXGL.Web;
using System.Data.SqlClient;
namespace SolraDex.Query.Web.Controller
{
    /**
     * 此类为构建树结构的服务类
     * */
    public class treecs
    {
        /**
         * 将具体事务的树构造方法统一为此方法
         * 设置或获取单位树机构
         * */
        public string treeGetSubNode(string NodeType, string GuiKou, string DwDmCode, string Isvirtual)
        {
            // Quotes are doubled so these values stay inside their SQL literals; null values pass
            // through unchanged.
            if (GuiKou != null) GuiKou = GuiKou.Replace("'", "''");
            if (DwDmCode != null) DwDmCode = DwDmCode.Replace("'", "''");
            string nodeid = UserRight.GetNodeId();
            // 根据当前节点参数来判断是否要建立虚拟机构关系(1)：根据岗位维进行隶属管理
            string sql = "SELECT top 1 cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '" + nodeid + "') AND (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ";
            // Appending "" turns a missing row into an empty string, which matches neither branch,
            // so the method returns "".
            string xmcz = DataSource.ExecuteScalar(sql) + "";
            string xmczData = "";
            // Mode "1": "" or "Root" gives the top level; "GK" lists the top units of a GuiKou
            // branch, or the virtual tree when Isvirtual is "1"; "DW" and "DW_V" list the children
            // of a unit or of a virtual entry.
            if (xmcz == "1")
            {
                //建立虚拟机构关系
                switch (NodeType)
                {
                    case "Root":
                    case "":
                        xmczData = GetRoot();
                        break;

                    case "GK":
                        xmczData = Isvirtual == "1" ? GetDW_V(GuiKou) : GetDW(GuiKou);
                        break;

                    case "DW":
                        xmczData = GetDW(GuiKou, DwDmCode);
                        break;

                    case "DW_V":
                        xmczData = GetDW_V(GuiKou, DwDmCode);
                        break;
                }
            }
            else if (xmcz == "0")
            {
                //不建立虚拟机构关系
                switch (NodeType)
                {
                    case "Root":
                    case "":
                        xmczData = GetNoGKRoot();
                        break;

                    case "DW":
                        xmczData = GetNoGKDW(DwDmCode);
                        break;
                }
            }
            return xmczData;
        }
        /**
         * 得到帐套库限制:
         * 取得当前用户对应的帐套库编号，来添加约束
         */
        private string GetRoleLimit()
        {
            string RoleId = HttpContext.Current.Session["ROLE_ID"] + "";
            string result = " 1=1 ";
            return result;
        }
        /**
         * 得到机构树顶级单位
         * */
        private string GetRoot()
        {
            string nodeid = UserRight.GetNodeId();
            string jb02inrole = UserRight.GetJB02Right();
            string unitd = UserRight.GetUnitRight();
            // Lists this node's jb02 codes that are linked through b01_jb02_r to at least one unit
            // in the user's rights at dmparentlev 0 or 1; the inner join on ct drops codes without
            // such a unit.
            string sqlSelect = "select distinct jb02.*," +
                               "(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild from jb02 inner join (select distinct br.dmcod as dmcod,count(*) as dwcount  from b01 "+
                                 " inner join ("+unitd+") as ur on ur.b00=b01.b00 "+
                                 " inner join zb02 on zb02.dmcod=b01.b00"+
                                 " inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod " +
                                 " inner join b01_jb02_r br on b01.b00=br.b00" +
                                 " and nodeid='" + nodeid + "' " +
                                 " where zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1 " +
                                " group by br.dmcod) as ct on ct.dmcod=jb02.dmcod "+
                                "where jb02.nodeid='" + nodeid + "' order by jb02.InpFrq";//构库的返回结果和构库页面的排序要一致
            return sqlSelect;
        }
        /**
         * 按单位层级结构查询
         * */
        private string GetDW(string GuiKou)
        {
            // Returns the top units of one GuiKou branch: units linked to GuiKou on this node and
            // in the rights, at dmparentlev 0 or 1, minus any unit that has a zb02_hiber ancestor
            // also linked to GuiKou and also in the rights (the zut subquery).
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();
            string childrendw = GetStrDWChildren(GuiKou);   //计算机构树的子节点在树的顶层
            

           

            // The rights query goes into #tempUserright because it is joined three times; the
            // table is created and dropped inside this one string, so the whole text has to run as
            // a single batch.
            string sqlSelect = "select * into #tempUserright from ("+userdw+") tempUserright "+
"select distinct B01.B00 as dmcod    "+
",zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq, "+
  " (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild "+
" FROM B01  "+

   "inner join b01_jb02_r bn on b01.b00=bn.b00 "+
" and bn.Nodeid='" + nodeid + "' "+
" and bn.dmcod='" + GuiKou + "' "+
       "inner join zb02 on b01.b00=zb02.dmcod "+
    "inner join zb02_hiber s on b01.b00=s.dmcod "+
    "inner join #tempUserright as ur on ur.b00=b01.b00 "+ 
    //如果一个单位属于多对多关系，需要将关系不正确的去掉
    "inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber "+
     " INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + nodeid + "' and b1.dmcod='" + GuiKou + "' " +
					" inner join #tempUserright as ur1 on ur1.b00=b1.b00" +
					" INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + nodeid + "' and b2.dmcod='" + GuiKou + "' " +
					" inner join #tempUserright  as ur2 on ur2.b00=b2.b00 "+
				"))as zut on zut.dmcod=b01.b00 "+ 

" left join ("+childrendw+") as ct on ct.fdmcod=b01.b00"+

"  where (s.dmparentlev='0') or (s.dmparentlev='1')  order by zb02.InpFrq "+

" drop table   #tempUserright "; //构库的返回结果和构库页面的排序要一致
            return sqlSelect;
        }

        /**
         * 根据上级单位代码取上级单位下的子单位
         * */
        private string GetDW(string GuiKou, string DwDmCode)
        {
            // Lists the children of DwDmCode within the GuiKou branch: subquery t takes, per unit,
            // the smallest dmparentlev among ancestors where both unit and ancestor are linked to
            // GuiKou, and the unit shows only under that ancestor; ancestors at level 1 (unlinked)
            // and 2 (linked) give t.lev 2.
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();
            string childrendw = GetStrDWChildren(GuiKou);
            string sqlSelect =
            "select distinct B01.B00 as dmcod    "+
",zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,"+
 " (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild "+ 
" FROM B01 " +
   "inner join b01_jb02_r bn on b01.b00=bn.b00 "+
" and bn.Nodeid='" + nodeid + "'" +

       "inner join zb02 on b01.b00=zb02.dmcod "+
    "inner join zb02_hiber s on b01.b00=s.dmcod "+
    " inner join ( "+userdw+" ) as ur on ur.b00=b01.b00 "+ //取符合当前用户对应的构库的结构条件约束子数据
    " inner join "+ //取存在层级顶级为指定父亲单位的子单位的单位编号(在树的顶级层次单位选择一个父亲层次单位)
  "(select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz "+

   " inner join b01_jb02_r b ON b.B00 = sz.dmcod and b.nodeid='" + nodeid + "' "+
   " inner join  b01_jb02_r sb ON sb.B00 = sz.dmparentcod and sb.nodeid='" + nodeid + "' and sb.dmcod='" + GuiKou + "' and b.dmcod='" + GuiKou + "' "+

  " group by sz.dmcod) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev  " +
" left join (" + childrendw + ") as ct on ct.fdmcod=b01.b00" +
"  where s.dmparentcod='" + DwDmCode + "' order by zb02.InpFrq"; //构库的返回结果和构库页面的排序要一致
            return sqlSelect;

        }
        /*取机构"虚拟岗位"树*/
        private string GetDW_V(string GuiKou)
        {
            // Jb01Dmcod is placed inside an in (...) list as it stands, so it has to be a
            // comma-separated list of SQL values already.
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();
            string Jb01Dmcod = UserRight.GetJB01Dmcod();
            
            string childrendw = GetStrDWChildren(GuiKou);   //计算机构树的子节点在树的顶层
            // 'DW' rows are chosen as in GetDW but leave out units grouped under a B01Virtual
            // entry for this node, GuiKou and Jb01Dmcod; those entries return as 'DW_V' rows keyed
            // by b00v, always with haschild '1' and the smallest InpFrq of their members so they
            // sort among real units. union drops duplicates and the final order applies to both
            // parts.
            string sqlSelect =
            //机构树先按当前用户权限查询
"select * into #tempUserright from ("+userdw+") tempUserright " +
//单位虚拟岗位的类型都是在虚拟岗位的前面　JB01=1 单位类型 JB01<>1 虚拟岗位
//先取得当前用户权限下的构库节点并非为虚拟岗位类型的构库节点
"select * from (select distinct B01.B00 as dmcod    "+
",zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,'DW' as dwtype  FROM B01 " +
 " inner join b01_jb02_r bn on b01.b00=bn.b00 " +
" and bn.Nodeid='" + nodeid + "' and bn.dmcod='" + GuiKou + "'" +

       "inner join zb02 on b01.b00=zb02.dmcod "+
    "inner join zb02_hiber s on b01.b00=s.dmcod "+
    " inner join #tempUserright as ur on ur.b00=b01.b00 "+ //取符合当前用户对应的构库的结构条件约束子数据
    //如果一个单位属于多对多关系，需要将关系不正确的去掉
    "inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber "+
     " INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + nodeid + "' and b1.dmcod='" + GuiKou + "' " +
    " inner join #tempUserright as ur1 on ur1.b00=b1.b00" +
					" INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + nodeid + "' and b2.dmcod='" + GuiKou + "' " +
					" inner join #tempUserright  as ur2 on ur2.b00=b2.b00 "+
				"))as zut on zut.dmcod=b01.b00 "+ //取符合当前用户对应的构库的结构条件约束子数据

" left join ("+childrendw+") as ct on ct.fdmcod=b01.b00"+
" where ((s.dmparentlev='0') or (s.dmparentlev='1')) "+//数据问题　有顶级节点为１　而其下的子节点为０
//排除被虚拟岗位使用的部门单位
" and  b01.b00 not in (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v "+
            " and B01Virtual.nodeid='" + nodeid + "' " +
" and B01Virtual.jb01dmcod in (" + Jb01Dmcod + ") and B01Virtual.jb02dmcod='" + GuiKou + "' )) as  dw "+
      //结束当前用户对应的部门构库数据

"union "+//用修改条件(单位类型<>JB01<>1时>为虚拟岗位类型构库节点
        "select B01Virtual.b00v as dmcod "+
       ",[name] as dmcpt ,[name] as titlevalue,jb02dmcod  as  guikou,'',[name] as inpabr,B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild,'DW_V' as dwtype   "+
       " from B01Virtual "+
        "inner join (select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual "+
        " inner join  B01Virtual_B00  on B01Virtual.b00v = B01Virtual_B00.b00v "+
        " and B01Virtual.jb01dmcod in (" + Jb01Dmcod + ") and B01Virtual.jb02dmcod='" + GuiKou + "' and B01Virtual.nodeid='" + nodeid + "' "+
        " inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod  group by B01Virtual.b00v ) B01Virtual_inpfrq on B01Virtual.b00v = B01Virtual_inpfrq.b00v "+
        " order by InpFrq"+

       " drop table   #tempUserright "; //构库的返回结果和构库页面的排序要一致

            return sqlSelect;
        }
        private string GetDW_V(string GuiKou, string DwDmCode)
        {
            // Here DwDmCode is a b00v: the result is the member units of that virtual entry that
            // are linked to this node in b01_jb02_r under any jb02 code and are in the rights.
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();
            string childrendw = GetStrDWChildren(GuiKou);
            string sqlSelect =
            "select distinct B01.B00 as dmcod    "+
",zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq,"+
  " (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  "+
" FROM B01 " +
" inner join B01Virtual_B00 on b01.b00=B01Virtual_B00.b00 and B01Virtual_B00.b00v ='" + DwDmCode + "'"+
   "inner join b01_jb02_r bn on b01.b00=bn.b00 "+
   "and bn.Nodeid='" + nodeid + "'" +

       "inner join zb02 on b01.b00=zb02.dmcod "+
    "inner join zb02_hiber s on b01.b00=s.dmcod "+
    " inner join ( "+userdw+" ) as ur on ur.b00=b01.b00 "+ //取符合当前用户对应的构库的结构条件约束子数据
" left join (" + childrendw + ") as ct on ct.fdmcod=b01.b00" +
"   order by zb02.InpFrq"; //构库的返回结果和构库页面的排序要一致
            return sqlSelect;
        }
        //机构树 
        private string GetStrDWChildren(string GuiKou)
        {
            // For each parent code, counts units in the rights whose own link and whose zb02_hiber
            // parent's link (at any dmparentlev) are both to GuiKou on this node; a parent without
            // such a row gets haschild 0 in the left joins.
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();
            string sql = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount " +
                                    " FROM B01 inner join (" + userdw + ") as bur on bur.b00=b01.b00" +
                                    " inner join zb02 cz on cz.dmcod=b01.b00" +
                                    " inner join zb02_hiber cs on cs.dmcod=cz.dmcod" +
                                    " inner join b01_jb02_r br on br.b00=cs.dmparentcod and br.dmcod='" + GuiKou + "' and br.nodeid='" + nodeid + "'" +
                                    " inner join b01_jb02_r cbr on cbr.b00=cs.dmcod  and cbr.dmcod='" + GuiKou + "' and cbr.nodeid='" + nodeid + "'" +
                                    " group by cs.dmparentcod ";
            return sql;
        }

        /**
        * 得到机构树顶级单位
        * */
        private string GetNoGKRoot()
        {
            // A root here is a unit linked to the node in b01_node_r and in the rights, taken at
            // its smallest dmparentlev, whose parent at that level is not in the rights result;
            // guikou comes from b01.bjxb0114.
            string childrendw = GetNoGKStrDWChildren();
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();

            //取具有权限的根节点并是不存在上级的单位
            string sqlSelect = "select distinct b01.b00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,"+
 " (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild "+
" from b01 inner join zb02 on b01.b00=zb02.dmcod inner join zb02_hiber s on b01.b00=s.dmcod " +
        " inner join b01_node_r bn on b01.b00=bn.b00 and bn.NodeID='" + nodeid + "' "+
        " inner join (select distinct self.dmcod from zb02_hiber self "+
        " inner join ( " + userdw + " ) as ur on ur.b00=self.dmcod "+
        " inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz group by sz.dmcod) t on t.dmcod=self.dmcod and t.lev=self.dmparentlev " +
        " where self.dmparentcod not in ( "+userdw+" ) ) as rightnofather on b01.b00 = rightnofather.dmcod "+
        " left join ("+childrendw+") as ct on ct.fdmcod=b01.b00"+
        " order by zb02.inpfrq ";

            return sqlSelect;
        }
        /**
         * 根据上级单位代码取其下级单位
         * */
        private string GetNoGKDW(string DwDmCode)
        {
            // Lists only direct children (dmparentlev 1) of DwDmCode that are linked to the node
            // and in the rights.
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();
            string childrendw = GetNoGKStrDWChildren();
            
            //根据所有权的概念越上层的单位节点会将下层的指派给越下层的单位所拥有 具体指的是 下层的子单位会因为单位类型的优先级更低点而会指派给更上层的单位所拥有故使用此调整
            
            string sqlSelect = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr,"+
 " (case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild "+
" FROM B01 inner join zb02_hiber s on b01.b00=s.dmcod inner join zb02 on b01.b00=zb02.dmcod "+
        " inner join b01_node_r bn on b01.b00=bn.b00 and bn.Nodeid='" + nodeid + "'"+
        " inner join ( "+userdw+" ) as ur on ur.b00=b01.b00 "+
        " left join ("+childrendw+") as ct on ct.fdmcod=b01.b00 "+
        " where s.dmparentlev=1 and s.dmparentcod='" + DwDmCode + "' "+
        " order by zb02.inpfrq";

            return sqlSelect;
        }
        //机构树 
        private string GetNoGKStrDWChildren()
        {
            // Counts direct children per parent where both parent and child are linked to the node
            // in b01_node_r; a parent with no such child gets no row and so a haschild of 0.
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();
            string sql = "select s.dmparentcod as fdmcod,count(*) as subdwcount " +
                                 " FROM b01 inner join (" + userdw + ") as ur on ur.b00=b01.b00 " + //取符合当前用户对应的构库的结构条件约束子数据
                                 " inner join zb02 on zb02.dmcod=b01.b00 "+
        " inner join zb02_hiber s on b01.b00=s.dmcod " +
        " inner join b01_node_r br on br.b00=s.dmparentcod" +
        " inner join b01_node_r cbr on cbr.b00=s.dmcod" +
        " where br.Nodeid='" + nodeid + "' and cbr.nodeid='" + nodeid + "' and s.dmparentlev=1 " +
        " group by s.dmparentcod ";

            return sql;
        }
    }
}
