namespace SolraDex.Query.Web.Controller
{
    using System;
    using System.Xml;
    using System.Web;
    using SolraDex.ezWeb.Controller;
    using SolraDex.ezWeb.Action;

    public class EditTemplateParasAction : SolraDex.ezWeb.Controller.Action
    {
        public EditTemplateParasAction()
        {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string action = string.Empty;
            string Pname = string.Empty;
            string Ptype = string.Empty;
            string PdmGrp = string.Empty;
            string Pvalue = string.Empty;
            string Pid = string.Empty;
            string Paraid = string.Empty;
            // Each value stays empty unless the request carries a non-empty value under that name.
            if ((request["action"] ?? "") != "")
                action = request["action"] ?? "";
            if ((request["Pname"] ?? "") != "")
                Pname = request["Pname"] ?? "";
            if ((request["Ptype"] ?? "") != "")
                Ptype = (request["Ptype"]);
            if ((request["PdmGrp"] ?? "") != "")
                PdmGrp = request["PdmGrp"] ?? "";
            if ((request["Pvalue"] ?? "") != "")
                Pvalue = (request["Pvalue"]);
            if ((request["Pid"] ?? "") != "")
                Pid = (request["Pid"]);
            if ((request["Paraid"] ?? "") != "")
                Paraid = (request["Paraid"]);
            // Pid selects the database row, while Paraid later selects one <field> inside that
            // row's XML.
            string codeEnumXml = DataSource.ExecuteScalar( string.Format( "select codeEnumXml from BAP_QUERY_PARAMETER where paraid='{0}'", Pid.Replace("'", "''") ) ).ToString();
            string result = string.Empty;
            TemplateParas tp = new TemplateParas();
            Parameters p = new Parameters();
            switch (action)
            {
                case "add" :
                    if(codeEnumXml.Length<10)
                        codeEnumXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><parameter></parameter>";
                    result = tp.AddTemplateParas( codeEnumXml, Pname, Ptype, PdmGrp, Pvalue );
                    break;
                case "edit" :
                    result = tp.EditTemplateParas( codeEnumXml, Paraid, Pname, Ptype, PdmGrp, Pvalue );
                    break;
                case "delete" :
                    result = tp.DeleteTemplateParas( codeEnumXml, Paraid );
                    break;
                case "show" :
                    p = tp.ShowTemplateParas( codeEnumXml, Paraid );
                    break;
            }
            // Only the three changing actions write back. show, and any unknown or empty action,
            // skip the update, and the info message is still set.
            if(action=="add" || action=="edit" || action=="delete")
                DataSource.ExecuteNonQuery(string.Format("update BAP_QUERY_PARAMETER set codeEnumXml='{0}' where paraid='{1}'", result.Replace("'","''"),Pid.Replace("'", "''") ));
            form.Ctx.Put("info","操作成功！");
            // show forwards to the edit form with the found item; every other action, including
            // unknown ones, goes to success.
            if (action == "show")
            {
                form.Ctx.Put("Parameter", p);
                return mapping.FindForward("showEdit");
            }
            else
                return mapping.FindForward("success");
        }
    }
    /// <summary>
    /// 在XML中添加、修改、删除枚举值
    /// </summary>
    public class TemplateParas
    {
        /// <summary>
        /// Shared by all methods; each LoadXml replaces its whole content, so nothing from one call
        /// carries into the next.
        /// </summary>
        XmlDocument document = new XmlDocument();
        public TemplateParas()
        {
            document.XmlResolver = null;
        }
        /// <summary>
        /// Appends a new field with a fresh GUID as paraid, so two adds with the same name create
        /// two separate items. The child names match what the reading methods select.
        /// </summary>
        public string AddTemplateParas(string xml, string Pname, string Ptype, string PdmGrp, string Pvalue)
        {
            document.LoadXml(xml);
            XmlNode root = document.SelectSingleNode("/parameter");
            XmlElement field = document.CreateElement("field");

            XmlElement paraid = document.CreateElement("paraid");
            paraid.InnerText = System.Guid.NewGuid().ToString();
            field.AppendChild(paraid);
            XmlElement desc = document.CreateElement("desc");
            desc.InnerText = Pname;
            field.AppendChild(desc);
            XmlElement type = document.CreateElement("type");
            type.InnerText = Ptype;
            field.AppendChild(type);
            XmlElement dmgrp = document.CreateElement("dmgrp");
            dmgrp.InnerText = PdmGrp;
            field.AppendChild(dmgrp);
            XmlElement value = document.CreateElement("value");
            value.InnerText = Pvalue;
            field.AppendChild(value);

            root.AppendChild(field);
            // The declaration and root are rebuilt by concatenation around root.InnerXml, so any
            // attributes on the stored root element are dropped while comments inside it are kept.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><parameter>" + root.InnerXml + "</parameter>";

        }
        /// <summary>
        /// Updates the first field whose paraid text equals Paraid exactly; if none matches, the
        /// content comes back unchanged inside the rebuilt wrapper.
        /// </summary>
        public string EditTemplateParas(string xml, string Paraid, string Pname, string Ptype, string PdmGrp, string Pvalue)
        {
            document.LoadXml(xml);
            XmlNode root = document.SelectSingleNode("/parameter");
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                if (node.Name == "field")
                {
                    XmlNode pid = node.SelectSingleNode("paraid");
                    if (pid.InnerText == Paraid)
                    {
                        XmlNode desc = node.SelectSingleNode("desc");
                        desc.InnerText = Pname;
                        XmlNode type = node.SelectSingleNode("type");
                        type.InnerText = Ptype;
                        XmlNode dmgrp = node.SelectSingleNode("dmgrp");
                        dmgrp.InnerText = PdmGrp;
                        XmlNode value = node.SelectSingleNode("value");
                        value.InnerText = Pvalue;
                        // Stopping at the first match means a later field with the same paraid
                        // keeps its old values.
                        break;
                    }
                }
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><parameter>" + root.InnerXml + "</parameter>";
        }
        public string DeleteTemplateParas(string xml, string paraid)
        {
            document.LoadXml(xml);
            XmlNode root = document.SelectSingleNode("/parameter");
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                if (node.Name == "field")
                {
                    XmlNode pid = node.SelectSingleNode("paraid");
                    if (pid.InnerText == paraid)
                    {
                        // break follows the removal at once, so the foreach never advances over
                        // the changed child list.
                        root.RemoveChild(node);
                        break;
                    }
                }
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><parameter>" + root.InnerXml + "</parameter>";
        }
        /// <summary>
        /// When no field matches, this returns a Parameters with all properties null rather than
        /// null itself.
        /// </summary>
        public Parameters ShowTemplateParas(string xml, string paraid)
        {
            document.LoadXml(xml);
            XmlNode root = document.SelectSingleNode("/parameter");
            Parameters parameter = new Parameters();
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                if (node.Name == "field")
                {
                    XmlNode pid = node.SelectSingleNode("paraid");
                    if (pid.InnerText == paraid)
                    {
                        // Set from the argument, which equals the matched paraid text.
                        parameter.ParaId = paraid;
                        parameter.PType = node.SelectSingleNode("type").InnerText;
                        parameter.Desc = node.SelectSingleNode("desc").InnerText;
                        parameter.PdmGrp = node.SelectSingleNode("dmgrp").InnerText;
                        parameter.Pvalue = node.SelectSingleNode("value").InnerText;
                        break;
                    }
                }
            }
            return parameter;

        }


    }

    /// <summary>
    /// View model for one item on the edit form; unlike PARA, its fields start as null.
    /// </summary>
    public class Parameters
    {
        private string paraId;

        public string ParaId
        {
            get { return paraId; }
            set { paraId = value; }
        }
        private string desc;
        public string Desc
        {
            get { return desc; }
            set { desc = value; }
        }
        private string ptype;

        public string PType
        {
            get { return ptype; }
            set { ptype = value; }
        }
        private string pdmGrp ;

        public string PdmGrp
        {
            get { return pdmGrp; }
            set { pdmGrp = value; }
        }
        private string pvalue;

        public string Pvalue
        {
            get { return pvalue; }
            set { pvalue = value; }
        }
    }
}
