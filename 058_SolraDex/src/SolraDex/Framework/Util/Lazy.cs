/*
 * Defers building a value until Value is first read, then returns the cached result. The delegate
 * runs on the first read, and a flag makes later reads skip it.
 */
namespace SolraDex.Framework.Util
{
    /// <summary>
    /// 延迟加载
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Lazy<T>
    {
        //创建T对象委托
        public delegate T ConstructDelegate();

        //存储实际对象
        private T m_tValue;
        private ConstructDelegate m_dcObject;
        private bool m_blLoaded = false;

        public Lazy(ConstructDelegate p_dcObject)
        {
            this.m_blLoaded = false;
            this.m_dcObject = p_dcObject;
        }

        public T Value
        {
            get
            {
                //创建实际对象
                if (!this.m_blLoaded)
                {
                    m_tValue = this.m_dcObject();
                    // The flag is set only after the delegate returns, so if it throws, the next
                    // read calls it again.
                    m_blLoaded = true;
                }

                //返回结果
                return this.m_tValue;
            }
        }
    }
}
