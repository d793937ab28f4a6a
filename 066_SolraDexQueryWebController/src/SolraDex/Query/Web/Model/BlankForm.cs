/*
 * Defines the request-bound forms for the query module. Each form except BlankForm owns one data
 * object created at construction. In ParseRequest it copies only the request fields that are
 * present and non-empty into that object, so absent fields keep the object's defaults or values
 * set earlier through Data. Guid fields are parsed inside try blocks that swallow format errors
 * and leave the old value, while int and bool fields are parsed without a guard, so bad text there
 * throws out of ParseRequest.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb.Action;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Model
{
    /// <summary>
    /// Carries no fields; it serves actions that read nothing from a bound form.
    /// </summary>
    public class BlankForm : ActionForm
    {
        public BlankForm()
        {
        }
    }

    /// <summary>
    /// BAP_CT_QUERY_TEMPLATE_TYPEForm表示 BAP_CT_QUERY_TEMPLATE_TYPE的数据信息业务
    /// </summary>
    public class BAP_CT_QUERY_TEMPLATE_TYPEForm : ActionForm
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BAP_CT_QUERY_TEMPLATE_TYPEForm()
        {
        }

        /// <summary>
        /// Created eagerly so ParseRequest can assign into it without a null check; replacing it
        /// through Data means later parsing writes into the new object.
        /// </summary>
        private BAP_CT_QUERY_TEMPLATE_TYPE data = new BAP_CT_QUERY_TEMPLATE_TYPE();

        ///<summary>
        ///data属性
        ///</summary>
        public BAP_CT_QUERY_TEMPLATE_TYPE Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// 提取表单数据，填充对象
        /// </summary>
        public override void ParseRequest(System.Web.HttpRequest request)
        {
            // The outer test skips the try entirely for missing input, and the inner test repeats
            // it. Text that is not a valid Guid throws FormatException inside the Guid
            // constructor; the empty catch discards it and CodeID keeps its previous value.
            if ((request["CodeID"] ?? "") != "")
            {
                try
                {
                    if ((request["CodeID"] ?? "") != "") data.CodeID = new System.Guid(request["CodeID"]);
                }
                catch
                {
                }
            }

            if ((request["CodeName"] ?? "") != "") data.CodeName = request["CodeName"];
            if ((request["Description"] ?? "") != "") data.Description = request["Description"];
            if ((request["CodeValue"] ?? "") != "") data.CodeValue = request["CodeValue"];
            // Unguarded int.Parse: a value like "abc", or one beyond the Int32 range, throws out
            // of ParseRequest. Fields parsed before it are already assigned and later ones stay
            // untouched.
            if ((request["PIndex"] ?? "") != "") data.PIndex = int.Parse(request["PIndex"]);
            if ((request["ParentID"] ?? "") != "")
            {
                try
                {
                    if ((request["ParentID"] ?? "") != "") data.ParentID = new System.Guid(request["ParentID"]);
                }
                catch
                {
                }
            }

            // Same unguarded parse as PIndex; since it runs last, a failure here leaves every
            // other field already copied.
            if ((request["PUB_STATUS"] ?? "") != "") data.PUB_STATUS = int.Parse(request["PUB_STATUS"]);
        }
    }

    /// <summary>
    /// BAP_QUERY_DISPLAY_TEMPLATEForm表示 BAP_QUERY_DISPLAY_TEMPLATE的数据信息业务
    /// </summary>
    public class BAP_QUERY_DISPLAY_TEMPLATEForm : ActionForm
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BAP_QUERY_DISPLAY_TEMPLATEForm()
        {
        }

        /// <summary>
        /// Same eager creation as the type form's data field, for the same reason.
        /// </summary>
        private BAP_QUERY_DISPLAY_TEMPLATE data = new BAP_QUERY_DISPLAY_TEMPLATE();

        ///<summary>
        ///data属性
        ///</summary>
        public BAP_QUERY_DISPLAY_TEMPLATE Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// 提取表单数据，填充对象
        /// </summary>
        public override void ParseRequest(System.Web.HttpRequest request)
        {
            // Same swallow-on-bad-format Guid handling as CodeID above.
            if ((request["DisplayTemplateID"] ?? "") != "")
            {
                try
                {
                    if ((request["DisplayTemplateID"] ?? "") != "")
                        data.DisplayTemplateID = new System.Guid(request["DisplayTemplateID"]);
                }
                catch
                {
                }
            }

            // Plain text fields are copied as given; an empty value is treated like a missing one
            // and never clears an existing value.
            if ((request["DisplayTemplateName"] ?? "") != "") data.DisplayTemplateName = request["DisplayTemplateName"];
            if ((request["DisplayTemplateDesc"] ?? "") != "") data.DisplayTemplateDesc = request["DisplayTemplateDesc"];
            if ((request["GroupId"] ?? "") != "") data.GroupId = request["GroupId"];
        }
    }

    /// <summary>
    /// BAP_QUERY_PARAMETERForm表示 BAP_QUERY_PARAMETER的数据信息业务
    /// </summary>
    public class BAP_QUERY_PARAMETERForm : ActionForm
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BAP_QUERY_PARAMETERForm()
        {
        }

        private BAP_QUERY_PARAMETER data = new BAP_QUERY_PARAMETER();

        ///<summary>
        ///data属性
        ///</summary>
        public BAP_QUERY_PARAMETER Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// 提取表单数据，填充对象
        /// </summary>
        public override void ParseRequest(System.Web.HttpRequest request)
        {
            // ParaID and, at the end, TemplateID use the guarded Guid parse; the string fields
            // between them are copied unchanged.
            if ((request["ParaID"] ?? "") != "")
            {
                try
                {
                    if ((request["ParaID"] ?? "") != "") data.ParaID = new System.Guid(request["ParaID"]);
                }
                catch
                {
                }
            }

            if ((request["CName"] ?? "") != "") data.CName = request["CName"];
            if ((request["ParaName"] ?? "") != "") data.ParaName = request["ParaName"];
            if ((request["ParaDesc"] ?? "") != "") data.ParaDesc = request["ParaDesc"];
            if ((request["ParaType"] ?? "") != "") data.ParaType = request["ParaType"];
            if ((request["DefaultValue"] ?? "") != "") data.DefaultValue = request["DefaultValue"];
            if ((request["CodeTableName"] ?? "") != "") data.CodeTableName = request["CodeTableName"];
            if ((request["CodeType"] ?? "") != "") data.CodeType = request["CodeType"];
            if ((request["TemplateID"] ?? "") != "")
            {
                try
                {
                    if ((request["TemplateID"] ?? "") != "") data.TemplateID = new System.Guid(request["TemplateID"]);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// BAP_QUERY_TEMPLATEForm表示 BAP_QUERY_TEMPLATE的数据信息业务
    /// </summary>
    public class BAP_QUERY_TEMPLATEForm : ActionForm
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BAP_QUERY_TEMPLATEForm()
        {
        }

        private BAP_QUERY_TEMPLATE data = new BAP_QUERY_TEMPLATE();

        ///<summary>
        ///data属性
        ///</summary>
        public BAP_QUERY_TEMPLATE Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// 提取表单数据，填充对象
        /// </summary>
        public override void ParseRequest(System.Web.HttpRequest request)
        {
            // TemplateID uses the same guarded Guid parse as the other forms.
            if ((request["TemplateID"] ?? "") != "")
            {
                try
                {
                    if ((request["TemplateID"] ?? "") != "") data.TemplateID = new System.Guid(request["TemplateID"]);
                }
                catch
                {
                }
            }

            if ((request["TemplateName"] ?? "") != "") data.TemplateName = request["TemplateName"];
            if ((request["Template_Desc"] ?? "") != "") data.Template_Desc = request["Template_Desc"];
            if ((request["GroupId"] ?? "") != "") data.GroupId = request["GroupId"];
            // bool.Parse accepts only true or false, ignoring case and surrounding spaces; values
            // such as 1 or yes throw FormatException out of ParseRequest.
            if ((request["IsAdvanced"] ?? "") != "")
                if ((request["IsAdvanced"] ?? "") != "") data.IsAdvanced = bool.Parse(request["IsAdvanced"]);
        }
    }

    /// <summary>
    /// BAP_QUERY_TEMPLATE_RELATIONForm表示 BAP_QUERY_TEMPLATE_RELATION的数据信息业务
    /// </summary>
    public class BAP_QUERY_TEMPLATE_RELATIONForm : ActionForm
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BAP_QUERY_TEMPLATE_RELATIONForm()
        {
        }

        private BAP_QUERY_TEMPLATE_RELATION data = new BAP_QUERY_TEMPLATE_RELATION();

        ///<summary>
        ///data属性
        ///</summary>
        public BAP_QUERY_TEMPLATE_RELATION Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// 提取表单数据，填充对象
        /// </summary>
        public override void ParseRequest(System.Web.HttpRequest request)
        {
            // All three fields here are Guids, each parsed independently, so one malformed id does
            // not stop the others from being read.
            if ((request["RelationID"] ?? "") != "")
            {
                try
                {
                    if ((request["RelationID"] ?? "") != "")
                        data.RelationID = new System.Guid(request["RelationID"]);
                }
                catch
                {
                }
            }

            if ((request["TemplateID"] ?? "") != "")
            {
                try
                {
                    if ((request["TemplateID"] ?? "") != "") data.TemplateID = new System.Guid(request["TemplateID"]);
                }
                catch
                {
                }
            }

            if ((request["DisplayTemplateID"] ?? "") != "")
            {
                try
                {
                    if ((request["DisplayTemplateID"] ?? "") != "")
                        data.DisplayTemplateID = new System.Guid(request["DisplayTemplateID"]);
                }
                catch
                {
                }
            }
        }
    }
}
