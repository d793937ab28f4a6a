using System;
using System.Web;
using NVelocity;
using NVelocity.Context;
using SolraDex.BAP.Util.Extentions;
using System.Collections;
using SolraDex.BAP.Util;

namespace SolraDex.ezWeb.Action
{
    /// <summary>
    /// 基类，父类
    /// 用于支持action设置与获取参数
    /// </summary>
    public class GetSetAttribute
    {
        //只负责把HttpRequest参数值都保存在Hashtable里面
        //以下为从Hashtbale获取属性值的过程

        /// <summary>
        /// attribute存储
        /// </summary>
        private System.Collections.Hashtable attributes = new System.Collections.Hashtable();

        /// <summary>
        /// 根据名key查找attribute的值
        /// 查找顺序为：attributes
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object GetAttribute(string key)
        {
            // Returns null when the key was never set, since Hashtable indexing does not throw.
            return attributes[key];
        }

        /// <summary>
        /// 根据名称设置attribute值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetAttribute(object key, object value)
        {
            // Keys are stored as strings, so a null key is stored under the empty string; a key
            // that is already present, even with a null value, is overwritten.
            if (!attributes.ContainsKey(key + string.Empty))
                attributes.Add(key + string.Empty, value);
            else
                attributes[key + string.Empty] = value;
        }

        /// <summary>
        /// 获取attributes集合
        /// </summary>
        public System.Collections.Hashtable Attributes
        {
            get { return attributes; }
        }

    }

    /// <summary>
    /// 所有form的基类
    /// 主要是用来和request对象交互获取Control中传过来的用用
    /// </summary>
    public class ActionForm
    {
        /// <summary>
        /// The Velocity context is not created here; Put throws until Ctx has been assigned.
        /// </summary>
        private VelocityContext ctx;

        public VelocityContext Ctx
        {
            get
            {
                return ctx;
            }
            set
            {
                ctx = value;
            }
        }

        /// <summary>
        /// Writes straight into the template context, so values become visible to the rendered
        /// view.
        /// </summary>
        public void Put(string key, object value)
        {
            ctx.Put(key, value);
        }

        public ActionForm()
        {
        }
        /// <summary>
        /// ParseRequest(HttpRequest request)有两个功能作用：
        ///  1.做为一个窗口流，对request的属相进行获得（验证及退出操作）
        ///    用于request与javabean的数据信息交互与传递。
        ///  2.做为javabean与Action（业务逻辑）的数据传递通道
        /// 
        ///  但是可能会导致传递过程中数据数据格式的混乱。
        /// </summary>
        /// <param name="request"></param>
        public virtual void ParseRequest(System.Web.HttpRequest request)
        { 
        }
    }
}
