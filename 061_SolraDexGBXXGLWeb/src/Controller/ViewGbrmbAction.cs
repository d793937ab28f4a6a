/*
 * Gathers the data for a person's template view. Execute requires personid and runs every
 * StringSql entry of a fixed XML file, with the id in place of {0}, storing each result under the
 * entry's name. With a BatchID it also loads that batch's positions from bjqe06, and then it adds
 * the resume rows and the photo path. GetChildResume splits the resume into lines and returns date
 * and text rows in line order through one UNION query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Xml;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>测试，显示模板的内容</summary>

    public class ViewGbrmbAction : Action
    {
        public ViewGbrmbAction()
        { }

        /// <summary>简历信息</summary>
        /// <param name="Resume"></param>
        /// <returns></returns>
        private System.Collections.IList GetChildResume(string Resume)
        {
            // Lines are split on CRLF through a '$' marker, so a '$' already in the text also
            // starts a new part.
            string tempResume = Resume.ToString().Replace("\r\n", "$");
            string[] strresumecol = tempResume.ToString().Split('$');
            tempResume = tempResume.ToString().Replace("．", ".");
            System.Collections.IList ilist = new System.Collections.ArrayList();
            string sql = "";
            for (int i = 0; i < strresumecol.Length; i++)
            {
                string Dates = strresumecol[i].ToString();
                // Only lines longer than 15 characters count. The first 15 are the date, character
                // 16 is skipped as a separator, and the rest is the text. For example,
                // "2001.09-2005.07 X" gives the date "2001.09-2005.07" and the text "X".
                if (Dates != "" && Dates.Length > 15)
                {
                    string d = Dates.Substring(0, 15).Replace("'", "''"); //获取前15个字符串时间
                    string a = Dates.Substring(16, Dates.Length - 16).Replace("'", "''"); //获取时间后的字符串

                    // Each line becomes one SELECT with its line index as porder, so the order of
                    // the lines survives the UNION.
                    sql += "SELECT '" + d + "' as date,'" + a + "' as Resume," + i + " as [porder]  Union ";
                }
            }
            // Cutting the last six characters removes the trailing "Union "; if no line qualified,
            // the string is empty and an empty list is returned without a query.
            if (sql.Length >= 6)
            {
                sql = sql.Substring(0, sql.Length - 6) + " order by [porder]";
                DataTable tempDatatable = SolraDex.GBXXGL.DataSource.ExecuteQuery(sql);
                for (int i = 0; i < tempDatatable.Rows.Count; i++)
                {
                    ilist.Add(tempDatatable.Rows[i]);
                }
            }
            return ilist;
        }

        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string xmlfile = AppDomain.CurrentDomain.BaseDirectory + "modules\\gbxxgl\\view\\Output\\gbrmspb.doc.data.xml";
            string personid = "";
            //批次ID，新增加
            string BatchID = "";   
            System.Collections.IList ilist = new System.Collections.ArrayList();
            if (request["BatchID"] != null)
            {
                BatchID = request["BatchID"].ToString().Replace("'", "''");
            }
            // BatchID is optional, but a missing or empty personid puts a message under "error"
            // and uses the error forward.
            if ((request["personid"] ?? "") != "")
                personid = request["personid"].Replace("'", "''");

            else
            {
                form.Ctx.Put("error", "personid不能为空!");
                return mapping.FindForward("error");
            }
            //定义模板xml
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(xmlfile);
            //载入root节点
            XmlNode root = xdoc.SelectSingleNode("/datasource");
            string name = "";
            string sql = "";
            //循环root下面元素
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                else if (node.Name == "StringSql")
                {
                    XmlNode nodeData1 = node.SelectSingleNode("name");
                    XmlNode nodeData11 = node.SelectSingleNode("sql");
                    name = nodeData1.InnerText;
                    sql = nodeData11.InnerText;
                    form.Ctx.Put(name, DataSource.ExecuteQuery(string.Format(sql, personid)));
                }
            }

            // When a batch is given, the person's current, proposed and removed positions from
            // that batch are added under "gbrmzw".
            if (BatchID != "")
            {
                //拿个人报批材料里的职务
               sql = "select bjqe0602 as xr,bjqe0603 as nr,bjqe0604 as nm,BJQE0655 as tbr from bjqe06 ";
                                sql = sql + " where a00='" + personid + "' and Batchid='" + BatchID + "'";
                form.Ctx.Put("gbrmzw", DataSource.ExecuteQuery(sql));
            }

            //有照片信息的照片路径
            string photo = string.Concat(SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"]);
            //人员简历
            sql = "Select dbo.A17_Jianli(A01.A00)  From A01   where A01.A00='" + personid + "'"; 
            DataTable res = DataSource.ExecuteQuery(sql);
            ilist = GetChildResume(res.Rows[0][0].ToString());
            form.Ctx.Put("RenYuanJianLi", ilist);
            form.Ctx.Put("PhotoFilePath", photo);
            return mapping.FindForward("success"); 
        }
    }
}
