using System;

namespace com.fenterel.report.cellset
{
	/// <summary> cell类
	/// </summary>
	[Serializable]
	public class Cell:ICloneable
	{
		/// <summary>
		/// Property values and property expressions are kept in two maps keyed by the same short
		/// property keys; either may be null until first set.
		/// </summary>
		private com.fenterel.bases.util.ShortMap values;
		private com.fenterel.bases.util.ShortMap expressions;


		/// <summary> 构造一空Cell</summary>
		public Cell()
		{
			values = null;
			expressions = null;
		}

		/// <summary> 构造一cell对象
		/// 
		/// </summary>
		/// <param name="val">cell属性值表
		/// </param>
		/// <param name="exp">cell属性表达式表
		/// </param>
		public Cell(com.fenterel.bases.util.ShortMap val, com.fenterel.bases.util.ShortMap exp)
		{
			values = val;
			expressions = exp;
		}

		/// <summary> 设置属性值表和表达式表
		/// 
		/// </summary>
		/// <param name="val">属性值表
		/// </param>
		/// <param name="exp">属性表达式表
		/// </param>
		public virtual void  setMap(com.fenterel.bases.util.ShortMap val, com.fenterel.bases.util.ShortMap exp)
		{
			values = val;
			expressions = exp;
		}

		/// <summary> 设置属性值表
		/// 
		/// </summary>
		/// <param name="val"> 属性值表
		/// </param>
		/// <returns> 原属性值表
		/// </returns>
		public virtual com.fenterel.bases.util.ShortMap setValuesMap(com.fenterel.bases.util.ShortMap val)
		{
			com.fenterel.bases.util.ShortMap oldVal = values;
			values = val;
			// Hands back the previous map so the caller can restore or reuse it.
			return oldVal; //returns old value
		}

		/// <summary> 设置表达式表
		/// 
		/// </summary>
		/// <param name="exp"> 属性表达式表
		/// </param>
		/// <returns> 原表达式表
		/// </returns>
		public virtual com.fenterel.bases.util.ShortMap setExpressionsMap(com.fenterel.bases.util.ShortMap exp)
		{
			com.fenterel.bases.util.ShortMap oldExp = expressions;
			expressions = exp;
			return oldExp; //returns old value
		}

		/// <summary> 取得属性值表
		/// 
		/// </summary>
		/// <returns> 属性值表
		/// </returns>
		public virtual com.fenterel.bases.util.ShortMap getValuesMap()
		{
			return values;
		}

		/// <summary> 取得表达式表
		/// 
		/// </summary>
		/// <returns> 属性表达式表
		/// </returns>
		public virtual com.fenterel.bases.util.ShortMap getExpressionsMap()
		{
			return expressions;
		}

		/// <summary> 设置属性值</summary>
		/// <param name="key"> 属性值对应的关键字
		/// </param>
		/// <param name="val"> 属性值
		/// </param>
		/// <returns> 原属性值
		/// </returns>
		public virtual System.Object setValue(short key, System.Object val)
		{
			if (values == null)
			{
				// Created lazily with capacity 15 on the first write.
				values = new com.fenterel.bases.util.ShortMap(15);
			}
			return values.put(key, val);
		}

        /// <summary> 设置属性表达式</summary>
        /// <param name="key"> 属性表达式对应的关键字
        /// </param>
        /// <param name="exp"> 属性表达式
        /// </param>
        /// <returns> 原属性表达式
        /// </returns>
        public virtual System.String setExpression(short key, System.String exp)
        {
            if (expressions == null)
            {
                expressions = new com.fenterel.bases.util.ShortMap(15);
            }
            return (System.String)expressions.put(key, exp);
        }

		/// <summary> 取得cell属性的属性值
		/// 
		/// </summary>
		/// <param name="key"> 属性值的关键字
		/// </param>
		/// <returns> 属性值
		/// </returns>
		public virtual System.Object getValue(short key)
		{
			if (values != null)
				return values.get_Renamed(key);
			else
				return null;
		}

        /// <summary> 取得cell属性的属性表达式
        /// 
        /// </summary>
        /// <param name="key"> 属性表达式的关键字
        /// </param>
        /// <returns> 属性表达式
        /// </returns>
        public virtual System.String getExpression(short key)
        {
            if (expressions != null)
                return (System.String)expressions.get_Renamed(key);
            else
                return null;
        }

		/// <summary> 清除属性</summary>
		/// <param name="key"> 属性值对应的关键字
		/// </param>
		/// <returns> 原属性值
		/// </returns>
		public virtual System.Object clearValue(short key)
		{
			if (values == null)
			{
				return null;
			}
			// Unlike removeValue, this keeps the key with a null value instead of dropping it.
			return values.put(key, null);
		}

        /// <summary> 清除属性</summary>
        /// <param name="key"> 属性值对应的关键字
        /// </param>
        /// <returns> 原属性值
        /// </returns>
        public virtual System.Object removeValue(short key)
        {
            if (values == null)
            {
                return null;
            }
            return values.remove(key);
        }

        /// <summary> 清除属性表达式</summary>
        /// <param name="key"> 属性表达式对应的关键字
        /// </param>
        /// <returns> 原属性表达式
        /// </returns>
        public virtual System.String removeExpression(short key)
        {
            if (expressions == null)
            {
                return null;
            }
            return (System.String)expressions.remove(key);
        }

        /// <summary> 清除属性表达式</summary>
        /// <param name="key"> 属性表达式对应的关键字
        /// </param>
        /// <returns> 原属性表达式
        /// </returns>
		public virtual System.Object clearExpression(short key)
		{
			if (expressions == null)
			{
				return null;
			}
            // Keeps the key with a null expression; removeExpression drops it instead.
            return this.setExpression(key, null);
		}


		/// <summary> 复制</summary>
		/// <returns> 复制后的值
		/// </returns>
		public virtual System.Object Clone()
		{
			// Each map is copied through its own Clone, so the new cell gets its own maps and
			// later puts do not touch the original; a null map stays null.
			Cell cell = new Cell();

			if (values != null)
			{
				cell.setValuesMap((com.fenterel.bases.util.ShortMap) values.Clone());
			}
			if (expressions != null)
			{
				cell.setExpressionsMap((com.fenterel.bases.util.ShortMap) expressions.Clone());
			}
            return cell;
		}
	}
}
