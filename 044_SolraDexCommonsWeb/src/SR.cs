using System;
using System.Web;
using System.Data.SqlClient;

namespace SolraDex.Commons.Web
{
    /// <summary>
    /// StringRepository
    /// 字符串资源库，所有的通用字符串都放在这里
    /// </summary>
    public class SR
    {
        #region Parameters
        /// <summary>
        /// 参数 type
        /// </summary>
        public const string p_type = "type";
        /// <summary>
        /// 参数 formName
        /// </summary>
        public const string p_formName = "formName";


        #region p_Action

        /// <summary>
        /// 参数 actionUpdate
        /// </summary>
        public const string p_ActionUpdate = "actionUpdate";
        /// <summary>
        /// 参数 actionAdd
        /// </summary>
        public const string p_ActionAdd = "actionAdd";
        /// <summary>
        /// 参数 action
        /// </summary>
        public const string p_Action = "action";
        #endregion

        #endregion

        #region Forward
        /// <summary>
        /// 返回 Success
        /// </summary>
        public const string f_Success = "success";
        /// <summary>
        /// 返回 Error
        /// </summary>
        public const string f_Error = "error";
        /// <summary>
        /// 返回 First
        /// </summary>
        public const string f_First = "first";

        #endregion

        #region Attribute

        /// <summary>
        /// 属性 Objects
        /// </summary>
        public const string k_Objects = "objects";
        /// <summary>
        /// 属性 Object
        /// </summary>
        public const string k_Object = "object";
        /// <summary>
        /// 属性 Dao
        /// </summary>
        public const string k_Dao = "dao";
        /// <summary>
        /// 属性 DataSource
        /// </summary>
        public const string k_DataSource = "dataSource";
        /// <summary>
        /// 属性 Error
        /// </summary>
        public const string k_Error = "error";
        /// <summary>
        /// 属性 Request
        /// </summary>
        public const string k_Request = "request";


        #endregion
    }

    

}
