/*
 * Holds one key of a multi-key sort. Initialize has the next context in the chain cache its keys
 * first, then caches this key for every element; Compare orders two elements by their indexes into
 * that cache and hands ties to the next context. Initialize must run before Compare, which reads
 * the cached keys.
 */
using System.Collections.Generic;

namespace System.Linq
{
    /// <summary>
    /// 集合排序上下文类
    /// </summary>
    /// <typeparam name="TElement">对象类型</typeparam>
    /// <typeparam name="TKey">排序字段类型</typeparam>
    internal class SortSequenceContext<TElement, TKey> : SortContext<TElement>
    {
        private Func<TElement, TKey> selector;

        private TKey[] keys;

        private IComparer<TKey> comparer;

        /// <summary>
        /// 初始化集合排序上下文对象
        /// </summary>
        public SortSequenceContext(Func<TElement, TKey> selector, IComparer<TKey> comparer, SortDirection direction, SortContext<TElement> child_context)
            : base(direction, child_context)
        {
            this.selector = selector;
            this.comparer = comparer;
        }

        /// <summary>
        /// 根据稳定性需要对集合进行初始化
        /// </summary>
        /// <param name="elements">准备排序的元素集合</param>
        public override void Initialize(TElement[] elements)
        {
            if (this.child_context != null)
                this.child_context.Initialize(elements);

            keys = new TKey[elements.Length];
            for (int i = 0; i < keys.Length; i++)
                keys[i] = selector(elements[i]);
        }

        /// <summary>
        /// 比较集合中的两个元素
        /// </summary>
        /// <param name="first_index">第一个元素的索引值</param>
        /// <param name="second_index">第二个元素的索引值</param>
        /// <returns></returns>
        public override int Compare(int first_index, int second_index)
        {
            // Descending flips only this level's result; a tie passes unchanged to the child
            // context, which applies its own direction.
            int result = comparer.Compare(keys[first_index], keys[second_index]);
            if (result == 0)
            {
                if (this.child_context != null)
                    return child_context.Compare(first_index, second_index);

                // With no key left to compare, the lower original index wins (0 against 2 gives
                // -2). This keeps equal elements in their input order in either direction.
                return first_index - second_index;
            }

            return direction == SortDirection.Descending ? -result : result;
        }
    }
}
