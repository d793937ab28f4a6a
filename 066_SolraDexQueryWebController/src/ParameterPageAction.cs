/*
 * Turns posted parameter XML into rendered HTML. It reads paraxml and tempid from the posted form
 * and walks each parameter element under the first items element into a four-column table. It then
 * renders ParameterTemplate.htm with NVelocity against form.Ctx and stores the result as
 * "HtmlText". The dtfilter and collectionfields entries are removed after rendering, while keytype
 * and keyvalue stay. Without an items element, nothing is added to the context.
 */
using System;
using System.Web;
using NVelocity.Context;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Template;
using System.Xml;

using SolraDex.Query.Data;
using SolraDex.BAP.Util;
namespace SolraDex.Query.Web.Controller
{
    public class ParameterPageAction : SolraDex.ezWeb.Controller.Action
    {
        public ParameterPageAction()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
   
            #region // 查询条件的数据库结果集结构
            // The four columns are filled by position further down, with ColumnId taking the
            // paraid attribute.
            System.Data.DataTable dt = new System.Data.DataTable();
            DataColumn m_myDataColumn = new DataColumn("ColumnId"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("DmGrp"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("ColumnName"); dt.Columns.Add(m_myDataColumn);
            m_myDataColumn = new DataColumn("DataType"); dt.Columns.Add(m_myDataColumn);

            #endregion

            string xml = request.Form["paraxml"] ?? ""; ;
            string tempid = request.Form["tempid"] ?? ""; ;

            //解析参数重新生成dt，传到模板文件上
            XmlDocument doc = new XmlDocument();
            // With no resolver set, no external DTDs or entities are fetched while parsing.
            doc.XmlResolver = null;
            // An empty or missing paraxml makes LoadXml throw an XmlException, so the action fails
            // before forwarding.
            doc.LoadXml(xml);

            #region 解析查询条件xml
            if (doc.GetElementsByTagName("items").Count > 0)
            {
                XmlElement root = (XmlElement)doc.GetElementsByTagName("items")[0];  //获取存储xml数据的根节点

                // GetElementsByTagName matches parameter elements at any depth below items, not
                // only its direct children.
                XmlNodeList nodelist = root.GetElementsByTagName("parameter");
                // 遍历查询条件
                for (int pararows = 0; pararows < nodelist.Count; pararows++)
                {
                    XmlElement itemtype = (XmlElement)nodelist[pararows];//获取原始项内容

                    string tblcod = "";

                    // GetAttribute returns "" when the attribute is absent.
                    string _sourceid = itemtype.GetAttribute("id") ?? "";
                    string _fldcod = itemtype.GetAttribute("paraid") ?? "";
                    string _sourceXmlStr = XmlCommon.GetSingleElementText(itemtype, "cname");
                    string fldcpt = XmlCommon.GetSingleElementText(itemtype, "paraname");
                    string dmgrp = "";
                    string paratype = "";
                    // dmgrp and paratype come from the "value" child of the first matching
                    // element; when that element is absent they stay "".
                    XmlNodeList nl = itemtype.GetElementsByTagName("dmgrp");
                    if (nl.Count > 0)
                    {
                        XmlElement itemdmgrp = (XmlElement)nl[0];//获取原始项内容
                        dmgrp = XmlCommon.GetSingleElementText(itemdmgrp, "value");
                    }
                    nl = itemtype.GetElementsByTagName("paratype");
                    if (nl.Count > 0)
                    {
                        XmlElement itemparatype = (XmlElement)nl[0];//获取原始项内容
                        paratype = XmlCommon.GetSingleElementText(itemparatype, "value");
                    }

                    #region 封装至DataTable中
                    DataRow myDataRow;
                    myDataRow = dt.NewRow();
                    // For paraid "A0101", dmgrp "GB1", cname "Name" and paratype "string", the row
                    // is ("A0101","GB1","Name","string").
                    myDataRow.ItemArray = new object[] { _fldcod,dmgrp, _sourceXmlStr,paratype };
                    dt.Rows.Add(myDataRow);
                    #endregion
                }

                #region 封装ctx上下文对象
                form.Ctx.Put("dtfilter", dt);
                // tempid "T1" gives "parameters_T1".
                form.Ctx.Put("collectionfields", "parameters_" + tempid);
                form.Ctx.Put("keytype", "parameters");
                form.Ctx.Put("keyvalue", tempid);
                string text = VelocityHelper.EvaluateString(form.Ctx, Page());
                // Only CRLF pairs and tabs are stripped, so a lone LF stays in the rendered text.
                text = text.Replace("\r\n", "");
                text = text.Replace("\t", "");
                // These entries are needed only by the template rendered above, so they are
                // removed before the success view uses the context.
                form.Ctx.Remove("dtfilter");
                form.Ctx.Remove("collectionfields");
                form.Ctx.Put("HtmlText", text);
                #endregion
            }

            #endregion


            return mapping.FindForward("success"); //将封装好的ctx参数传到对应的模板中
        }

        /// <summary>
        /// 将列表v模板ParameterTemplate.htm的内容读至Page方法中
        /// </summary>
        /// <returns></returns>
        private string Page()
        {
            // The path is joined from ModuleConfig.ViewPath with backslashes, and the file is read
            // again on every request.
            string path = ModuleConfig.ViewPath + "\\Query\\design\\ParameterTemplate.htm";
            string text = FileUtil.GetFile(path);
            return text;
        }

    }
}
