using System;
using System.Collections;
using com.fenterel.report.usermodel;
using System.Web;

namespace com.fenterel.report.input
{
    /// <summary> 报表参数输入处理器接口。该接口在报表前参数输入设计时使用。</summary>
    public interface ParamProcessor
    {
        /// <summary>  处理函数</summary>
        /// <returns>  返回<CODE>true</CODE>表示处理过程出现错误</returns>
        bool process();

        /// <summary>  设置上下文，处理函数通过此函数可取得必要的信息</summary>
        /// <param name="httpContext">  HttpContext对象</param>
        /// <param name="env">  报表运算环境变量，可以根据需要扩展</param>
        /// <param name="params_">  参数列表</param>
        void setContext(HttpContext httpContext, Env env, Hashtable params_);


        /// <summary> 处理函数处理过程出错时返回出错信息</summary>
        /// <returns> 处理函数处理过程出错时返回出错信息</returns>
        String getErrorMsg();
    }
}
