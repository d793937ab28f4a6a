/*
 * Holds a thread-synchronized list of extensions for one owner and keeps their attachment in step
 * with membership. The base SynchronizedCollection routes every add, remove, replace and clear
 * through the overridden hooks. Each hook calls Attach or Detach with the owner before the stored
 * list changes. Find and FindAll filter the extensions by type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.ServiceModel
{
    /// <summary>
    /// 扩展集合类
    /// </summary>
    /// <typeparam name="T">要扩展的类型</typeparam>
    public sealed class ExtensionCollection<T> : SynchronizedCollection<IExtension<T>>, IExtensionCollection<T> where T : IExtensibleObject<T>
    {
        /// <summary>
        /// Passed to every Attach and Detach; set once by the constructor.
        /// </summary>
        private T owner;


        /// <summary>
        /// 初始化ExtensionCollection类的新实例
        /// </summary>
        /// <param name="owner">扩展集合的拥有者</param>
        public ExtensionCollection(T owner)
            : this(owner, new object())
        {
        }

        /// <summary>
        /// 初始化ExtensionCollection类的新实例
        /// </summary>
        /// <param name="owner">扩展集合的拥有者</param>
        /// <param name="syncRoot">同步扩展集合的的根</param>
        public ExtensionCollection(T owner, object syncRoot)
            : base(syncRoot)
        {
            // The base constructor receives syncRoot as the object locked around list operations.
            this.owner = owner;
        }
        #region Methods (2) 
        // Public Methods (2) 
        /// <summary>
        /// 在扩展中找到一个具有指定类型的扩展
        /// </summary>
        /// <typeparam name="E">要扩展的类型</typeparam>
        /// <returns>指定类型的扩展实例</returns>
        public E Find<E>()
        {
            // Returns the first match in list order; default(E), usually null, when none matches.
            foreach (IExtension<T> extension in this)
                if (extension is E)
                    return (E)extension;
            return default(E);
        }

        /// <summary>
        /// 在扩展中找到所有具有指定类型的扩展
        /// </summary>
        /// <typeparam name="E">要扩展的类型</typeparam>
        /// <returns>所有指定类型的扩展实例</returns>
        public Collection<E> FindAll<E>()
        {
            // Keeps list order and returns an empty collection rather than null when none match.
            Collection<E> result = new Collection<E>();
            foreach (IExtension<T> extension in this)
                if (extension is E)
                    result.Add((E)extension);
            return result;
        }

        #endregion Methods 

        bool System.Collections.Generic.ICollection<IExtension<T>>.IsReadOnly
        {
            get { return false; }
        }

        protected override void ClearItems()
        {
            // Every extension is detached before the list is emptied; if a Detach throws, no items
            // are removed.
            for (int i = 0; i < this.Count; i++)
            {
                this[i].Detach(owner);
            }
            base.ClearItems();
        }

        protected override void InsertItem(int index, IExtension<T> item)
        {
            // Attach runs before storing, so an extension whose Attach throws is never added.
            item.Attach(owner);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Detach runs first; if it throws, the extension stays in the list.
            this[index].Detach(owner);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, IExtension<T> item)
        {
            // The old extension is detached before the new one is attached, so the two are never
            // both attached at this index.
            this[index].Detach(owner);
            item.Attach(owner);
            base.SetItem(index, item);
        }
    }
}
