/*
 * Makes an object extensible in the WCF extension pattern. It owns an ExtensionCollection whose
 * owner is this object, so extensions added to or removed from Extensions are attached to or
 * detached from it.
 */
using System.ServiceModel;

namespace SolraDex.Framework.Service
{
    /// <summary>
    /// 业务扩展类
    /// </summary>
    public class BusinessExtension : IExtensibleObject<BusinessExtension>
    {
        /// <summary>
        /// 业务扩展的扩展集合
        /// </summary>
        private IExtensionCollection<BusinessExtension> _extension;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BusinessExtension()
        {
            // Passing this as owner is what lets the collection call Attach and Detach with this
            // object.
            _extension = new ExtensionCollection<BusinessExtension>(this);
        }

        #region IExtensibleObject<BusinessExtension> 成员
        /// <summary>
        /// 获取扩展集合
        /// </summary>
        public IExtensionCollection<BusinessExtension> Extensions
        {
            // Always the same collection instance, created in the constructor.
            get { return _extension; }
        }
        #endregion
    }
}
