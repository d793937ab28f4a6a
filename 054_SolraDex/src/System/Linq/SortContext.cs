namespace System.Linq
{
    /// <summary>
    /// 集合排序上下文基类
    /// </summary>
    internal abstract class SortContext<TElement>
    {
        /// <summary>
        /// Each level of the sort chain holds its own direction and applies only that one.
        /// </summary>
        protected SortDirection direction;

        /// <summary>
        /// The next sort key, consulted only when this level's keys compare equal; null on the last
        /// level.
        /// </summary>
        protected SortContext<TElement> child_context;

        /// <summary>
        /// 初始化集合排序上下文对象
        /// </summary>
        protected SortContext(SortDirection direction, SortContext<TElement> child_context)
        {
            this.direction = direction;
            this.child_context = child_context;
        }

        /// <summary>
        /// 根据稳定性需要对集合进行初始化
        /// </summary>
        /// <param name="elements">准备排序的元素集合</param>
        public abstract void Initialize(TElement[] elements);

        /// <summary>
        /// 比较集合中的两个元素
        /// </summary>
        /// <param name="first_index">第一个元素的索引值</param>
        /// <param name="second_index">第二个元素的索引值</param>
        /// <returns></returns>
        public abstract int Compare(int first_index, int second_index);
    }
}
