/*
 * Saves the people chosen on a page into table C01, one row per person keyed by A00. The arr value
 * holds groups separated by '@', and each group is a comma-separated person ID and department
 * name. A person who already has a row is updated with C0117 set to 1; any other person is
 * inserted with C0117 set to 2.
 */
using System;
using System.Web;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using Aspose.Cells;
using NVelocity.Context;
using System.Security;
using SolraDex.Dyxxgl.Web.Util;
using SolraDex.Dyxxgl.Data;
namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// 保存选中人员的C01记录Action
    /// </summary>
    class QdfzdxAction : Action
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="request">请求响应</param>
        /// <param name="response">请求反馈</param>
        /// <param name="form">表单</param>
        /// <param name="mapping">路径关系</param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string id = "";
            //定义部门id
            string bmmc = "";
            //对页面的选中的值，根据不同信息分组
           string datas = request["arr"];
            //去除分组前多余的逗号
           datas=datas.Replace("@,", "@");
            // Example: "p1,d1@,p2,d2@" becomes "p1,d1@p2,d2@" after the replace, and splitting
            // gives two groups plus an empty last element.
            string[] items = datas.Split('@');//数据分割
            // The last element is always skipped, so the input must end with '@' or its final
            // group is ignored.
            for (int h = 0; h < items.Length - 1; h++)//每一个人的信息
            {
                string[] item = items[h].Split(',');//详细信息分割
              
                // Only the first two fields are used. id and bmmc are declared outside the loop,
                // so a group with fewer fields keeps the previous group's values.
                for (int i = 0; i < item.Length;i++ )//每一个人
                {
                 if (i==0)
                 {
                     id = item[i];
                 }
                 if (i==1)
                 {
                     bmmc = item[i];
                 }                
                }
                string sql = "";//定义sql
                //查询是否选中的C01之中有该人的数据
                DataTable c01 = DataSource.ExecuteQuery("select a00 from c01 where a00='" + id.Replace("'", "''") + "'");
               // Exactly one existing row leads to an update. Zero rows, or more than one, lead to
               // an insert.
               if (c01.Rows.Count==1)//进行更新
                {


                   sql = "update C01 set c01.c0126='" + bmmc.Replace("'", "''") + "',c01.C0117='1' where a00='" + id.Replace("'", "''") + "'";
                }
                else//进行插入
                {
                    sql = "insert into C01(a00,c0126,c0117)values ('" + id.Replace("'", "''") + "','" + bmmc.Replace("'", "''") + "','2') ";
                }
                DataSource.ExecuteNonQuery(sql);

            }
            return mapping.FindForward("success");
        }
    }
}
