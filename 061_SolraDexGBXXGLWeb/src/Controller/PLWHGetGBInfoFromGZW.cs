namespace SolraDex.GBXXGL.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    internal class PLWHGetGBInfoFromGZW : SolraDex.ezWeb.Controller.Action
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
            string str8 = "";
            if (str4 == "")
            {
                str4 = "1";
            }
            PageCtrl ctrl = new PageCtrl();
            string str9 = "";
            if (str2 != "")
            {
                DataTable table;
                string str10 = "";
                string cmdText = "select oldcode from B00_convertTable20 where newcode=@newcode";
                table = null;
                SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrGZW"]);
                try
                {
                    conn.Open();
                    SqlCommand selectCommand = conn.CreateCommand();
                    selectCommand.CommandType = CommandType.Text;
                    selectCommand.CommandText = cmdText;
                    selectCommand.Parameters.AddWithValue("@newcode", str2);
                    SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                    DataSet dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    table = dataSet.Tables[0];
                    if (table.Rows.Count > 0)
                    {
                        str10 = table.Rows[0]["oldcode"].ToString();
                    }
                    else
                    {
                        cmdText = "select oldcode from B00_convertTable49 where newcode=@newcode";
                        SqlCommand command2 = conn.CreateCommand();
                        command2.CommandType = CommandType.Text;
                        command2.CommandText = cmdText;
                        command2.Parameters.AddWithValue("@newcode", str2);
                        SqlDataAdapter adapter2 = new SqlDataAdapter(command2);
                        adapter2.Fill(dataSet);
                        table = dataSet.Tables[0];
                        if (table.Rows.Count > 0)
                        {
                            str10 = table.Rows[0]["oldcode"].ToString();
                        }
                    }
                }
                catch (Exception exception)
                {
                    throw new ApplicationException(str8 + exception);
                }
                finally
                {
                    conn.Close();
                }
                str9 = "and a02.a0201B = '" + str10.Replace("'", "''") + "'  ";
            }
            if (str != "")
            {
                str = str.Replace("'", "''");
                str9 = str9 + "and (a0101 like '%" + str + "%' or P0119 like '%" + str + "%') ";
            }
            str8 = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb2261.dmcpt as sex,g099.dmcpt as job from a01  inner join a02 on a02.a00 = a01.a00 left join gb2261 on a01.a0104 = gb2261.DmCod  left join g099 on a02.a0201b=g099.dmcod where   a01.P0109 = '1' and A02.A0255=1 " + str9;
            str7 = str8;
            DataTable table2 = null;
            SqlConnection connection2 = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrGZW"]);
            try
            {
                connection2.Open();
                SqlCommand command3 = connection2.CreateCommand();
                command3.CommandType = CommandType.Text;
                command3.CommandText = str8;
                SqlDataAdapter adapter3 = new SqlDataAdapter(command3);
                DataSet set2 = new DataSet();
                adapter3.Fill(set2);
                table2 = set2.Tables[0];
            }
            catch (Exception exception2)
            {
                throw new ApplicationException(str8 + exception2);
            }
            finally
            {
                connection2.Close();
            }
            str5 = ctrl.GetPageCount(str3, table2.Rows.Count, str6).ToString();
            DataTable table3 = ctrl.Get_ShowTable(table2, str3, str4, str6);
            string str11 = ctrl.IsHavePrePage(str4);
            string str12 = ctrl.IsHaveNextPage(str4, str5);
            form.Ctx.Put("AllCount", table2.Rows.Count);
            form.Ctx.Put("strsql", str8);
            form.Ctx.Put("pagesize", ctrl._pagesize);
            form.Ctx.Put("curpage", str4);
            form.Ctx.Put("pagecount", str5);
            form.Ctx.Put("prepage", str11);
            form.Ctx.Put("nextpage", str12);
            form.Ctx.Put("persondt", table3);
            form.Ctx.Put("isshowall", str6);
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/piliangweihu/PLWHGetGBInfoFromGZW.do");
            return mapping.FindForward("success");
        }
    }
}
