/*
 * Shows or replaces the A00 list attached to one B01Virtual row, identified by the B00V request
 * value. Without action=add it loads the stored B01Virtual_A00 rows and a joined person listing,
 * limited by the caller's right subquery and node, and forwards to success. With action=add it
 * deletes every B01Virtual_A00 row for that B00V and inserts the comma-separated A00 values in one
 * SQL batch, then forwards to info with a result message. dt_A00 is put into the context on both
 * paths.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using System.Web;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    ///  添加或者修改虚单位人员列表
    /// </summary>
    public class AddB01VirtualA00Action : SolraDex.ezWeb.Controller.Action
    {
        public AddB01VirtualA00Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Single quotes are doubled because B00V is placed inside quoted SQL literals below. A
            // missing or empty value forwards to error before any query runs.
            String B00V = (request["B00V"] ?? "").Replace("'", "''");
            if (B00V == "") return mapping.FindForward("error"); 

            #region 添加或者修改虚单位人员列表
            string action = request["action"] ?? "";
            string NodeId = UserRight.GetNodeId();
            // SqlRight is inserted as a derived table joined on a00, so it must be a complete
            // select that returns an a00 column.
            string SqlRight = UserRight.GetPersonRight();
            string A00 = (request["A00"] ?? "").Replace("'", "''");

            // string.Format fills {0} with B00V and {1} with the node id. Only A01 rows with
            // bjxa0109=1 and A02 rows with bjxa0226=1 are kept, and the A0201B of each A02 row
            // must be linked to this B00V through B01Virtual_B00.
            string sql = "select distinct A01.A00 as A00,A01.A0101 as PName,B01.B0101 as DwName,A02_function.a02_a0215_bjxa0202 as ZwDmcpt," +
                        "  a01_A0104_gb22611.Dmcpt as Sex,dbo.DateFmt1(A01.A0107) as Birthday, A01_function.BJJA08_BJJA0814 as XueLi," +
                        "A01_function.BJJA08_BJJA0830_Closed as XueWei, JB02.InpFrq as JB02Order,A01_Function.A01_Order as A01_order from A01 " +

                        " inner join (" + SqlRight + ") tblA00 on tblA00.a00 =A01.a00 " +
                        " inner join gb22611 a01_A0104_gb22611 on a01.A0104 = a01_A0104_gb22611.dmcod " +
                        " inner join A01_Function on A01.A00=A01_Function.A00 " +
                        " inner join a02 on a01.a00=a02.a00 and a02.bjxa0226 =1 " +
                        " inner join B01Virtual on B01Virtual.B00V='{0}' " +
                        " inner join B01Virtual_B00 on B01Virtual_B00.B00=A02.A0201B and B01Virtual_B00.B00V=B01Virtual.B00V " +
                        " inner join Jb02 on B01Virtual.JB02Dmcod=JB02.Dmcod and JB02.nodeid='{1}' " +
                        " inner join a02_function on a02.recordid=a02_function.recordid " +
                        " inner join B01 on B01.B00 =A02.A0201B " +
                        " where a01.bjxa0109=1 order by A01_Function.A01_Order";

            // This runs before the branch, so the view gets the stored rows on both paths. On the
            // add path it is read before the delete runs, so it holds the old list.
            form.Ctx.Put("dt_A00", DataSource.ExecuteQuery("select * from B01Virtual_A00 where B00V='" + B00V + "'"));

            if (action != "add")
            {
                form.Ctx.Put("B01Virtual_A00", DataSource.ExecuteQuery(string.Format(sql, B00V, NodeId)));

                return mapping.FindForward("success");
            }
            else
            {
                // The delete and the insert are sent as one batch, so the stored list for this
                // B00V is replaced rather than merged.
                string SqlAddStr = " delete from B01Virtual_A00 where B00V='" + B00V + "'; insert into B01Virtual_A00 ";

                // The comma test selects multi-value mode. A single value, including an empty A00,
                // takes the else branch.
                if (A00.IndexOf(",") != -1)      //要添加多个虚单位A00值
                {
                    string[] strSno = A00.Split(',');
                    for (int i = 0; i < strSno.Length; i++)
                    {
                        // A value is added only when its text is not already found anywhere in
                        // SqlAddStr. The first added value starts with select and later ones with
                        // union select. pindex is the value's position in the split list, so three
                        // values not already found get pindex 0, 1 and 2.
                        if (i < 1 && SqlAddStr.IndexOf(strSno[i]) == -1)
                            SqlAddStr += " select '" + B00V + "' as B00V,'" + strSno[i] + "' as a00 ,'" + i + "' as pindex";
                        else
                        {
                            if (SqlAddStr.IndexOf(strSno[i]) == -1)
                                SqlAddStr += " union select '" + B00V + "' as B00V,'" + strSno[i] + "' as a00 ,'" + i + "' as pindex";
                        }
                    }
                }
                else
                {
                    // This path always stores pindex '1', while the multi-value path numbers from
                    // 0. The second alias differs, but insert…select without a column list maps
                    // columns by position.
                    SqlAddStr = SqlAddStr + " select " + "'" + B00V + "' as B00V,'" + A00 + "' as b00 ,'1' as pindex";
                }

                // A database error is reported to the view through info and the exception is
                // discarded. The success message is set only when the batch completes.
                try
                {
                    DataSource.ExecuteNonQuery(SqlAddStr);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("info", "虚单位人员设置失败!");
                    return mapping.FindForward("info");
                }

                form.Ctx.Put("info", "虚单位人员设置成功!");

                return mapping.FindForward("info");
            }
            #endregion  
        }
    }
}
