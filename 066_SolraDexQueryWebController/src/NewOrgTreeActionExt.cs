/*
 * Serves an organisation tree page in two modes chosen by the "forward" value. Without it, Execute
 * prepares the "main" view with the ancestor path to expand, the node from UserRight.GetNodeId and
 * a virtual-root flag. With any value, it returns one level of b01 rows for the "tree" view. Nodes
 * link upward through B0144B, the parent's B00, which both the level query and GetExpandLevcod
 * follow. Values placed into SQL go through EscapeSqlValue, and results reach the view through
 * form.Ctx.
 */
using System;
using System.Web;
using System.Data;
using log4net;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Web.Model;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    public class NewOrgTreeActionExt : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String forward = QueryWebCommon.GetContextValue(request, form, "forward");

            string dmcod = QueryWebCommon.GetContextValue(request, form, "dmcod");     //节点代码
            string hasCheckBox = QueryWebCommon.GetContextValue(request, form, "hasCheckBox");//是否需要多选
            string JgIsv = QueryWebCommon.GetContextValue(request, form, "JgIsv");  //1代表特殊机构
            string dmlevcod = QueryWebCommon.GetContextValue(request, form, "dmlevcod");//点击节点的层级码
            string expandLevcod = QueryWebCommon.GetContextValue(request, form, "expandLevcod");//需要展开的层级码
            string displaytemplateID = QueryWebCommon.GetContextValue(request, form, "displaytemplateID");

            // Any JgIsv other than "1" is normalised to "0", so only an exact "1" turns on the
            // virtual-root check further down.
            JgIsv = JgIsv == "1" ? "1" : "0";
            string clicknode = UserRight.GetNodeId();
           
            // Any non-empty forward value, whatever its text, becomes "tree"; only an empty one
            // gives "main".
            forward = forward == "" ? "main" : "tree";
            if (forward == "tree")
            {
                string B00 = string.Empty;
                //默认为登记机关，即根机构
                if (string.IsNullOrEmpty(dmcod))
                {
                    dmcod = DataSource.ExecuteScalar(@"SELECT cvalue FROM s_constant where cname='RootB00'") + "";
                    
                    B00 = @"select b01.B00 as dmcod,b01.B0104 as dmcpt,b01.B0101 as titlevalue,
                                b01.B01_Order as InpFrq,b01.B01_Order as DmLevCod,
                                count(b012.B00) as haschild,b01.b0131
                                from b01
                                left join b01 as b012 on b012.B0144B=b01.B00
                            where b01.b00='{0}'
                            GROUP BY b01.B00
                            ORDER BY b01.B01_Order";
                    B00 = string.Format(B00, EscapeSqlValue(dmcod));
               }
                else
                {
                    // Lists the children of dmcod, comparing a null parent as ''. haschild counts
                    // each child's own children, so 0 marks a leaf, and both InpFrq and DmLevCod
                    // carry B01_Order.
                    B00 = @"select b01.B00 as dmcod,b01.B0104 as dmcpt,b01.B0101 as titlevalue,
                                b01.B01_Order as InpFrq,b01.B01_Order as DmLevCod,
                                count(b012.B00) as haschild,b01.b0131
                                from b01
                                left join b01 as b012 on b012.B0144B=b01.B00
                                where IFNULL(b01.B0144B,'') = '{0}' 
                                GROUP BY b01.B00
                                ORDER BY b01.B01_Order;";
                    B00 = string.Format(B00, EscapeSqlValue(dmcod));
                }
               
           
                DataTable dt = DataSource.ExecuteQuery(B00);
                form.Ctx.Put("nodes", dt);
                // parentId is the node whose children are in "nodes", or the root id when only the
                // root row was loaded.
                form.Ctx.Put("parentId", dmcod);
                form.Ctx.Put("hasCheckBox", hasCheckBox);
                form.Ctx.Put("expandLevcod", expandLevcod);

            }
            else
            {
                // Any expandLevcod sent with the request is replaced here by the path computed
                // from dmcod.
                expandLevcod = GetExpandLevcod(dmcod);
                // The node constants are consulted only when JgIsv is "1"; otherwise the tree is
                // never marked virtual.
                string Isvirtual = JgIsv == "1" ? JudgeTreeIsV() : "0";//虚根节点标志
            
                form.Ctx.Put("Isvirtual", Isvirtual);
                form.Ctx.Put("clicknode", clicknode);
                form.Ctx.Put("hasCheckBox", hasCheckBox);
                form.Ctx.Put("expandLevcod", expandLevcod);

            }
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// Returns "1" only when both node constants read through NodeConstantOption are exactly
        /// "1", and "0" in every other case.
        /// </summary>
        private string JudgeTreeIsV()
        {
            string Isvirtual = "0";
            string UpInClassify = NodeConstantOption.GetConstantValue("88f4c1e8-1313-4b3e-b36e-817a1009d9bc");
            string UpInClass = NodeConstantOption.GetConstantValue("9128af02-96e5-4dce-866a-58eb4e5455b2");
            if (UpInClassify == "1" && UpInClass == "1")
            {
                Isvirtual = "1";
            }

            return Isvirtual;
        }
        /// <summary>
        /// Walks up the parent chain from B00 with one B0144B lookup per level, prefixing each
        /// ancestor, and stops when a parent comes back empty. A null result also becomes ""
        /// through the concatenation. Example: C under B under root A gives "A|B|C|"; the result
        /// always ends with "|".
        /// </summary>
        private string GetExpandLevcod(string B00)
        {
            string sql = @"select IFNULL(B0144B,'')  from b01 where B00='{0}';";
            sql = string.Format(sql, EscapeSqlValue(B00));
            string expandLevcod = B00 + "|";
            string paraCmBm = DataSource.ExecuteScalar(sql) + "";
           
            while(paraCmBm!="")
            {
                expandLevcod = paraCmBm + "|" + expandLevcod;
                sql = @"select IFNULL(B0144B,'')  from b01 where B00='"+EscapeSqlValue(paraCmBm)+"';";
                paraCmBm = DataSource.ExecuteScalar(sql) + "";
            }
            return expandLevcod;
        }

        /// <summary>
        /// Doubles backslashes and single quotes for use inside this class's quoted SQL literals,
        /// and turns null into "".
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        public NewOrgTreeActionExt()
        {
        }
    }
}
