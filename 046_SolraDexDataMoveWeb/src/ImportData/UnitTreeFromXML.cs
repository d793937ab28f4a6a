/*
 * Reads B01_Agent.xml from a named import folder into a DataSet and returns the direct child units
 * of a requested parent as B01 entities. The folder comes from the "foldername" context value, and
 * the file is read only if its resolved path stays under the DataImport root and exists. Rows are
 * matched on dmparentcod. A second lookup per row sets HasChild. The list is stored under "Units"
 * in the form context, and every path forwards to "success".
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Xml;
using SolraDex.BAP.Util;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web.ImportData
{
    public class UnitTreeFromXML : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataSet xmldataset = new DataSet();
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            string xmlPathB01 = Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\";
            if (foldername != null && foldername != "")
            {
                // Both paths are resolved with GetFullPath so the prefix check compares normalized
                // paths; a foldername such as "..\x" resolves outside importRoot and the file is
                // skipped.
                string importRoot = System.IO.Path.GetFullPath(xmlPathB01);
                xmlPathB01 = System.IO.Path.GetFullPath(xmlPathB01 + foldername + @"\B01_Agent.xml");
                if (xmlPathB01.StartsWith(importRoot, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(xmlPathB01))
                {
                    // DTDs are ignored and no resolver is set, so the parser never fetches
                    // external resources.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(xmlPathB01, settings))
                    {
                        xmldataset.ReadXml(reader, XmlReadMode.Auto);
                    }
                }
            }
            string id = request["parentid"] ?? "";
            // A prefixed id such as "New_abc" becomes "abc" before matching.
            id = id.Replace("New_", "");
            // An empty or all-zero id, or a DataSet with no tables (folder missing or file not
            // read), forwards without putting "Units" in the context.
            if (id == "" || id == "00000000-0000-0000-0000-000000000000" || id == null || xmldataset.Tables.Count == 0)
            {
                return mapping.FindForward("success");
            }
            // Single quotes are doubled because the id is embedded in a DataTable filter
            // expression.
            DataRow[] listOrgTree = xmldataset.Tables[0].Select("dmparentcod='" + id.Replace("'", "''") + "'");
            var entitys = new ArrayList();
            int i = 0;
            #region 数据构造
            for (i = 0; i < listOrgTree.Length; i++)
            {
                var b01 = new B01();
                // Counts rows whose parent is this row's unit; any match marks the node as
                // expandable with "1".
                if (xmldataset.Tables[0].Select("dmparentcod='" + listOrgTree[i]["单位ID"].ToString() + "'").Length > 0)
                {
                    b01.HasChild = "1";
                }
                else
                {
                    b01.HasChild = "0";
                }

                b01.Dmcod = listOrgTree[i]["单位ID"].ToString();
                b01.Dmcpt = listOrgTree[i]["单位名称"].ToString();
                b01.ParentID = listOrgTree[i]["dmparentcod"].ToString();
                // DmLevCod is always left empty here.
                b01.DmLevCod = "";
                entitys.Add(b01);
            }
            #endregion
            form.Ctx.Put("Units", entitys);
            return mapping.FindForward("success");
        }
    }
}
