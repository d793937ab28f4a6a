/*
 * Forwards whose text is JSON: the constructors set IsJson, and ToString serializes either a
 * single data object or a key/value dictionary through the ToJson extension. The grid variant
 * wraps a total count and an item array, and the success and failure variants preset a data object
 * with a success flag and an optional message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using NVelocity.Context;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Extentions;

namespace SolraDex.ezWeb.Action
{
    /// <summary>
    /// Json返回类型
    /// </summary>
    public class JsonForward : ActionForward
    {
        private object data;
        private Dictionary<string, object> dict = new Dictionary<string, object>();

        public JsonForward()
        {
            this.IsJson = true;
        }

        public JsonForward(object data):this()
        {
            // Once data is set, ToString serializes it and ignores anything later added with Pub.
            this.data=data;
            this.dict=new Dictionary<string,object>();
        }

        /// <summary>
        /// 公布键值对
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Pub(string key, object value)
        {
            // A later call with the same key replaces the earlier value.
            dict[key] = value;
        }
        /// <summary>
        /// 转换成json
        /// </summary>
        /// <returns></returns>
        public string ToString()
        {
            // Order of choice: data if set, else the dictionary if it has entries, else an empty
            // string serialized as JSON.
            if (data != null)
            {
                return data.ToJson();
            }
            else if (dict.Count > 0)
                return dict.ToJson();
            return string.Empty.ToJson();
        }
    }

    /// <summary>
    /// 用于ext.net中返回数据
    /// </summary>
    public class JsonForward4ExtGrid : JsonForward
    {
        private int totalCount;

        public int TotalCount
        {
            get { return totalCount; }
            set { totalCount = value; }
        }
        private object[] objectArray;

        public object[] ObjectArray
        {
            get { return objectArray; }
            set { objectArray = value; }
        }

        public JsonForward4ExtGrid(int totalCount, object[] arrObject)
        {
            // Output shape is {TotalRow: n, Items: [...]}, e.g. 42 and two items give TotalRow 42
            // with both items listed.
            this.IsJson = true;
            TotalCount = totalCount;
            ObjectArray = arrObject;
        }

        public string ToString()
        {
            var responseTemplate=new{TotalRow=TotalCount,Items=ObjectArray};
            return responseTemplate.ToJson();
        }
    }

    /// <summary>
    /// 执行失败是返回的json对象
    /// </summary>
    public class JsonForwardFailure : JsonForward
    {
        public JsonForwardFailure()
            : base(new { success = false })
        {
        }
        /// <summary>
        /// Serializes to {success:false, message:msg}, e.g. "not found" gives message "not found".
        /// </summary>
        public JsonForwardFailure(string msg)
            : base(new { success = false, message = msg })
        {

        }
    }

    /// <summary>
    /// 执行成功时返回的json对象
    /// </summary>
    public class JsonForwardSuccess : JsonForward
    {
        public JsonForwardSuccess()
            : base(new { success = true })
        {
        }
        public JsonForwardSuccess(string msg)
            : base(new { success = true, message = msg })
        {

        }
    }
}
