namespace SolraDex.GBXXGL.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    internal class PLWHGetGBInfoFromGBAll : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string str = (request["personinf"] != null) ? request["personinf"] : "";
            string str2 = (request["unitinf"] != null) ? request["unitinf"] : "";
            string str3 = (request["pagesize"] != null) ? request["pagesize"] : "";
            string str4 = (request["curpage"] != null) ? request["curpage"] : "";
            string str5 = (request["pagecount"] != null) ? request["pagecount"] : "";
            string str6 = (request["isshowall"] != null) ? request["isshowall"] : "";
            string str7 = (request["sqlstring"] != null) ? request["sqlstring"] : "";
            str = str.Replace("'", "''");
            str2 = str2.Replace("'", "''");
            string str8 = "";
            if (request["Forward"] != null)
            {
                str8 = request["Forward"].ToString();
            }
            string str9 = "";
            if (str4 == "")
            {
                str4 = "1";
            }
            PageCtrl ctrl = new PageCtrl();
            string str10 = "";
            if (str2 != "")
            {
                str10 = "and a01_node_r.nodeid = '" + str2 + "'  ";
            }
            if (str != "")
            {
                str10 = str10 + "and (replace(a01.a0101,' ','') like '%" + str + "%' or a01.a0101 like '%" + str + "%' or a0102 like '%" + str + "%') ";
            }
            str9 = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb22611.dmcpt as sex ,a01f.A02_A0215_all as job,a01f.A01_Order from a01  left join gb22611 on a01.a0104 = gb22611.DmCod  left join A01_Function a01f on a01f.a00 = a01.a00 inner join a01_node_r on a01.a00=a01_node_r.a00 where   a01.BJXA0109 = '1'" + str10 + " order by a01f.A01_Order";
            str7 = str9;
            DataTable table = null;
            SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrQY"]);
            try
            {
                conn.Open();
                SqlCommand selectCommand = conn.CreateCommand();
                selectCommand.CommandType = CommandType.Text;
                selectCommand.CommandText = str9;
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                table = dataSet.Tables[0];
            }
            catch (Exception exception)
            {
                throw new ApplicationException(str9 + exception);
            }
            finally
            {
                conn.Close();
            }
            str5 = ctrl.GetPageCount(str3, table.Rows.Count, str6).ToString();
            DataTable table2 = ctrl.Get_ShowTable(table, str3, str4, str6);
            string str11 = ctrl.IsHavePrePage(str4);
            string str12 = ctrl.IsHaveNextPage(str4, str5);
            form.Ctx.Put("Dt_All", table);
            form.Ctx.Put("AllCount", table.Rows.Count);
            form.Ctx.Put("strsql", str9);
            form.Ctx.Put("pagesize", ctrl._pagesize);
            form.Ctx.Put("curpage", str4);
            form.Ctx.Put("pagecount", str5);
            form.Ctx.Put("prepage", str11);
            form.Ctx.Put("nextpage", str12);
            form.Ctx.Put("persondt", table2);
            form.Ctx.Put("isshowall", str6);
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/piliangweihu/PLWHGetGBInfoFromGBAll.do");
            if ("" == str8)
            {
                str8 = "success";
            }
            return mapping.FindForward(str8);
        }
    }
}
