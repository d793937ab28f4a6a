/*
 * Filters a list of key values against a node relation table by building SQL text and running it
 * through DataSource. The constructor wraps the table code in a Tbl and keeps the raw value and
 * handle type. While CheckRuleVersion is false, checkRule returns true and GetResult returns the
 * value unchanged, with no query. Once it is true, GetResult can query the whole comma list in one
 * statement. If the list holds '>' or '=', it instead makes one child NodeRule per item and keeps
 * only the items whose checkRule query returns a row.
 */
using System;
using System.Linq;
using System.Data;
using SolraDex.DXA.Adapter.Common;
namespace SolraDex.DXA.Adapter.JalviRex.DYGL
{
    public class NodeRule
    {
        /// <summary>
        /// Starts as false, so a new instance passes values through untouched until a caller sets
        /// CheckRuleVersion to true.
        /// </summary>
        private bool checkRuleVersion = false;
        public bool CheckRuleVersion
        {
            get { return checkRuleVersion; }
            set { checkRuleVersion = value; }
        }
        private string x00 ;
        /// <summary>
        /// 判断的值
        /// </summary>
        public string X00
        {
            get { return x00; }
            set { x00 = value; }
        }
        Tbl tblcod;
        /// <summary>
        /// 规则 node_r表
        /// </summary>
        public Tbl Tblcod
        {
            get { return tblcod; }
            set { tblcod = value; }
        }
       

        string tbl_node_r = "";
        string x00name = "";
        EnumCommon.HandleTypes handleType;
        public EnumCommon.HandleTypes HandleType
        {
            get { return handleType; }
            set { handleType = value; }
        }
        /// <summary>
        /// Only the table code string is kept, as a new Tbl. checkRule and GetResult depend on that
        /// Tbl exposing X01_NODE_R, X00Name, TblCod and LocalKeyName.
        /// </summary>
        public NodeRule(string x00 ,string tblcod, EnumCommon.HandleTypes handleType)
        {
            this.x00 = x00;
            this.tblcod = new Tbl(tblcod);
            this.handleType = handleType;
            this.tbl_node_r = this.tblcod.X01_NODE_R;            
            this.x00name = this.tblcod.X00Name;
        }
        /// <summary>
        /// 单个验证
        /// </summary>
        /// <returns></returns>
        public bool checkRule()
        {

            //如果 单个值检测
                if (checkRuleVersion)
                {
                    // A comma means a list, which only GetResult handles, so here it throws with
                    // the table code and value in the message.
                    if (!(x00.Trim().IndexOf(',') == -1))
                    {
                        throw new Exception("单个checkRule只判定一个值!,这里传入的 是" + tblcod.TblCod + ":" + x00);
                    }
                    // Keeps the part before the first '>' and then the part before the first '='.
                    // Single quotes are doubled so the key can sit inside a quoted SQL literal.
                    // For example "K1=K0>Kx" becomes "K1=K0" and then "K1".
                    string x01 = x00.Split('>')[0].ToString();
                    x01 = x01.Split('=')[0].Replace("'", "''");
                    ////根据条件拼兹字符串，自行组合SQl语句 ,这里用这种方式不用参数化查询 ,比较好拼字符串
                    string sql = "";

                    // ContrastInfoSet tests the key against the X00Name column of the relation
                    // table itself. Every other handle type tests it against LocalKeyName of the
                    // table named by TblCod, joined to the relation table on X00Name.
                    if (handleType == EnumCommon.HandleTypes.ContrastInfoSet)
                    {
    
                    // The left join to Z_NodeTree_PartySyn keeps relation rows that have no
                    // matching nodeid. The where clause then accepts a NotSyn of 0 or null, so
                    // only rows with some other NotSyn value are excluded.
                    sql = " select distinct " + tblcod.X01_NODE_R + "." + tblcod.X00Name + 
                            " from   " + tblcod.X01_NODE_R + "     inner join      (select " + new Tbl(tblcod.X01_NODE_R).X00Name + ",r.nodeid,NotSyn  from   " + tblcod.X01_NODE_R + "   r       left join Z_NodeTree_PartySyn        on Z_NodeTree_PartySyn.nodeid=r.nodeid   )     a on a." + new Tbl(tblcod.X01_NODE_R).X00Name + "=" + tblcod.X01_NODE_R + ". " + tblcod.X00Name + "    where " + tblcod.X01_NODE_R + "." + tblcod.X00Name + " in ('" + x01 + "') and     (a.NotSyn = 0 or a.NotSyn is null ) ";
 

                    }
                    else
                    {

                         sql = " select distinct " + tblcod.TblCod + "." + tblcod.LocalKeyName +
                           " from   " + tblcod.TblCod + "     inner join      (select " + new Tbl(tblcod.X01_NODE_R).X00Name + ",r.nodeid ,NotSyn from   " + tblcod.X01_NODE_R + "   r       left join Z_NodeTree_PartySyn        on Z_NodeTree_PartySyn.nodeid=r.nodeid    )     a on a." + new Tbl(tblcod.X01_NODE_R).X00Name + "=" + tblcod.TblCod + ". " + tblcod.X00Name + "    where " + tblcod.TblCod + "." + tblcod.LocalKeyName + " in ('" + x01 + "')  and     (a.NotSyn = 0 or a.NotSyn is null )";

                    }

                    DataTable dt = DataSource.ExecuteDataTable(sql);
                    // Any row at all means the key passes; the row contents are never read.
                    if (dt.Rows.Count > 0)
                        return true;

                    else
                        return false;
                }
                else
                    return true;

        }
        /// <summary>
        /// 多个
        /// </summary>
        /// <returns></returns>
        public string GetResult()
        {
            // With the flag off, the raw value comes back as given and no SQL runs.
            if (checkRuleVersion)
            {
                // Empty or whitespace-only input returns an empty string before any query is
                // built.
                if (x00.Trim().Length == 0)
                {
                    return "";

                }

                ////如果 值中有多个   有 > = 则继续递归判定，没有则执行所有
                if (x00.Contains(">") || x00.Contains("="))
                {
                    // Each comma-separated item gets its own query, so n items cost n round trips.
                    // Passing items are appended in input order and in full, including their '>'
                    // or '=' parts. With "A=B,C=D" where only C passes, the string built is
                    // "C=D,".
                    string[] xx00 = x00.Split(',');
                    string returnstr = "";

                    //遍历上级 ，如果有权限查看上级
                    for (int i = 0; i < xx00.Length; i++)
                    {
                        NodeRule nd = new NodeRule(xx00[i], tblcod.TblCod, handleType);
                        // The child needs the flag set, otherwise its checkRule would return true
                        // for every item.
                        nd.CheckRuleVersion = true;
                        //合规则参加查寻
                        if (nd.checkRule())
                        {
                            returnstr = returnstr + xx00[i] + ",";
                        }
                    }
                    returnstr = CommonsMethod.GetLastSignDelete(returnstr, ",");
                    return returnstr;
                }
                else
                {
                    // Without '>' or '=' the whole list goes into one IN clause. Quotes are
                    // doubled and each comma becomes ',' so "K1,K2" ends up as in ('K1','K2').
                    string x01 = x00.Replace("'", "''").Replace(",", "','");

                    string sql = "";

                    if (handleType == EnumCommon.HandleTypes.ContrastInfoSet)
                    {

                         sql = " select distinct " + tblcod.X01_NODE_R + "." + tblcod.X00Name +
                           " from   " + tblcod.X01_NODE_R + "     inner join      (select " + new Tbl(tblcod.X01_NODE_R).X00Name + ",r.nodeid , NotSyn from   " + tblcod.X01_NODE_R + "   r       left join Z_NodeTree_PartySyn        on Z_NodeTree_PartySyn.nodeid=r.nodeid  )     a on a." + new Tbl(tblcod.X01_NODE_R).X00Name + "=" + tblcod.X01_NODE_R + ". " + tblcod.X00Name + "    where " + tblcod.X01_NODE_R + "." + tblcod.X00Name + " in ('" + x01 + "') and     (a.NotSyn = 0 or a.NotSyn is null ) ";

                        DataTable dt = DataSource.ExecuteDataTable(sql);
                        string returnstr = "";
                        // The result is built from the query rows, not from the input. It holds
                        // only matching keys, each once because of distinct, in the order the
                        // database returns them.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            returnstr = returnstr + dt.Rows[i][tblcod.X00Name].ToString() + ",";
                        }
                        returnstr = CommonsMethod.GetLastSignDelete(returnstr, ",");
                        return returnstr;
                    }
                    else
                    {
                         sql = " select distinct " + tblcod.TblCod + "." + tblcod.LocalKeyName +
                           " from   " + tblcod.TblCod + "     inner join      (select " + new Tbl(tblcod.X01_NODE_R).X00Name + ",r.nodeid ,NotSyn  from   " + tblcod.X01_NODE_R + "   r       left join Z_NodeTree_PartySyn        on Z_NodeTree_PartySyn.nodeid=r.nodeid  )     a on a." + new Tbl(tblcod.X01_NODE_R).X00Name + "=" + tblcod.TblCod + ". " + tblcod.X00Name + "    where " + tblcod.TblCod + "." + tblcod.LocalKeyName + " in ('" + x01 + "') and     (a.NotSyn = 0 or a.NotSyn is null ) ";

                        DataTable dt = DataSource.ExecuteDataTable(sql);
                        string returnstr = "";
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Reads LocalKeyName, the column this branch selects, just as the
                            // ContrastInfoSet branch reads X00Name.
                            returnstr = returnstr + dt.Rows[i][tblcod.LocalKeyName].ToString() + ",";
                        }
                        returnstr = CommonsMethod.GetLastSignDelete(returnstr, ",");
                        return returnstr;


                    }
                }


            }
            else
                return x00;

        }
    }
}
