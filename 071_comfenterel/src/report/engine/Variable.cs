namespace com.fenterel.report.engine
{
    /// <summary> 变量表达式接口
    /// </summary>
    public interface Variable
    {
        /// <summary>
        /// 取变量或参数对应的值
        /// </summary>
        /// <param name="dispValue">是否取显示值</param>
        /// <returns>变量值</returns>
        object getValue(bool dispValue);
    }

}
