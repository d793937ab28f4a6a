using com.fenterel.report.usermodel;

namespace com.fenterel.report.dataset
{
    /// <summary> 报表扩展(进行数据集加载前事件)的接口
    /// </summary>
    public interface DataSetListener
    {
        /// <summary>
        /// 加载前事件，在执行数据集构建之前执行
        /// </summary>
        /// <param name="env">数据源环境变量</param>
        void beforeDataSetCreated(Env env);
		
        /// <summary>
        /// 加载后事件，在执行数据集构建之后执行
        /// </summary>
        /// <param name="env">数据源环境变量</param>
        /// <param name="ds">报表数据集</param>
        void afterDataSetCreated(Env env,DataSet ds);		
    }
}
