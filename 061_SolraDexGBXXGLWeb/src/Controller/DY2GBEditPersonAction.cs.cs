/*
 * Loads the selected persons for the editing page. It turns the posted id list into a quoted IN
 * list, reads one role constant and one role flag, and queries each person's id, name, birthday,
 * sex text, job and order, sorted by A01_Order. The table is stored as "persondt" alongside the
 * two flags.
 */
using System.Linq;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.GBXXGL.Web.Controller
{
    class DY2GBEditPersonAction : Action
    {
        public DY2GBEditPersonAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personid = request["persons"] == null ? "" : request["persons"];
            // The last character is assumed to be a trailing comma and is cut off, so "a,b,"
            // becomes a','b, with the outer quotes added in the query below. An empty or missing
            // value makes Substring throw ArgumentOutOfRangeException, because the length becomes
            // -1.
            personid = personid.Substring(0, (personid.Length - 1)).Replace("'", "''").Replace(",", "','");



            string nodeid = UserRight.GetNodeId();//角色id

            string strConSql = "select cvalue from S_NODE_CONSTANT_R where NODECONSTANTID = '9128af02-96e5-4dce-866a-58eb4e5455b2' and nodeid='" + nodeid + "'";
            // Appending "" turns a null scalar into an empty string.
            string ishavecs = DataSource.ExecuteScalar(strConSql) + "";


            string ishavesf = UserRight.GetNodeHaveJb03();
            string sql = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,a01f.A02_A0215_all as job,a01f.A01_Order from a01 " +
                  "left join a02 on a02.a00 = a01.a00 " +
                  "left join gb22611 on a01.a0104 = gb22611.DmCod " +
                  "left join A01_Function a01f on a01f.a00 = a01.a00 " +
                  "where a01.a00 in ('" + personid + "')  order by a01f.A01_Order";


            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("ishavesf", ishavesf);
            form.Ctx.Put("ishavecs", ishavecs);
            form.Ctx.Put("persondt", dt);
           
            return mapping.FindForward("success");
        }
    }
}
