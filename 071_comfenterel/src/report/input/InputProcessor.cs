using com.fenterel.report.cellset;
using com.fenterel.report.usermodel;
using com.fenterel.bases.util;
using System.Web;

namespace com.fenterel.report.input
{
    /// <summary> 报表参数输入处理器接口。该接口在处理数据库表格填报时使用。
    /// </summary>
    public interface InputProcessor
    {
        /// <summary>
        /// 设置报表参数面板对象，以获取控件位置信息
        /// </summary>
        CellSet CellSet { set;}
	
        /// <summary>
        /// 设置数据集名称
        /// 只有当数据集名称带变量表达式时才会调用
        /// </summary>
        string TableId { set;} 
	
        /// <summary>
        /// 处理函数
        /// </summary>
        /// <returns>返回true表示处理过程出现错误</returns>
        bool process();
	
        /// <summary>
        /// 设置上下文，处理函数通过此函数可取得必要的信息
        /// </summary>
        /// <param name="httpContext">HttpContext对象</param>
        /// <param name="env">报表运算环境变量，可以根据需要扩展</param>
        /// <param name="data">原数据集内存快照</param>
        void setContext(HttpContext httpContext, Env env, SegmentSet data);
	
        /// <summary>
        /// 处理函数处理过程出错时返回出错信息
        /// </summary>
        /// <returns>处理函数处理过程出错时返回出错信息</returns>
        string getErrorMsg();
    }
}
