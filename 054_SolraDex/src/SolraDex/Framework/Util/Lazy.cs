/*
 * Defers a value until Value is first read; the delegate then runs once, and its result, even
 * null, is kept for every later read.
 */
using System;
using System.Data.Common;

namespace SolraDex.Framework.Util
{
	public class Lazy<T>
	{
		private T m_tValue;
		private ConstructDelegate m_dcObject;
		private bool m_blLoaded = false;

		public Lazy( ConstructDelegate p_dcObject )
		{
			m_blLoaded = false;
			m_dcObject = p_dcObject;
		}

		public T Value
		{
			get
			{
				if ( !m_blLoaded )
				{
					m_tValue = m_dcObject.Invoke();
					m_blLoaded = true;
				}

				return m_tValue;
			}
		}

		public delegate T ConstructDelegate();
	}
}
