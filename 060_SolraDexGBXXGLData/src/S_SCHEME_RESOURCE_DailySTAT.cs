/*
 * Holds one statistic definition as a plain object for NHibernate. Every property is virtual, so
 * proxies can override it, and it simply reads or writes a private field with no checks. A new
 * instance already has a fresh DailyStatID, and every string field starts empty, so none is null
 * unless a caller assigns null. BelongResourcetType has no setter and no field, so callers cannot
 * change it.
 */
using System;

namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// 类型备注：属性统计
    /// 释义备注：统计数据结果
    /// </summary>
    public class S_SCHEME_RESOURCE_DailySTAT
    {
        /// <summary>
        /// 统计ID
        /// </summary>	
        private Guid tID;
		/// <summary>
		/// 统计标识
		/// </summary>	
        private Guid dailyStatID = Guid.NewGuid();
		/// <summary>
		/// 统计名称
		/// </summary>	
		private string dailyStatName = "";
		/// <summary>
		/// 统计描述
		/// </summary>	
		private string dailyStatDesc = "";

        /// <summary>
        /// 加载参数
        /// </summary>	
        private string loadParms = "";
        /// <summary>
        /// 统计过程
        /// </summary>	
        private string statProcedureParms = "";
        /// <summary>
        /// 统计URL
        /// </summary>	
        private string dailyStatUrl = "";

		/// <summary>
		/// 资源所属的资源池的标识
		/// </summary>
		private string belongPointID = "";
		/// <summary>
		/// 资源所属的资源池的名称
		/// </summary>
		private string belongResourceName = "";
		/// <summary>
		/// 资源所属的资源池的描述
		/// </summary>
		private string belongResourcedesc = "";
		/// <summary>
		/// 资源附加值
		/// </summary>
		private string resourceAdditionalValue = "";


		/// <summary>
		/// Parameterless constructor. The field initializers supply all defaults, so a mapper can
		/// create instances without arguments.
		/// </summary>
		public S_SCHEME_RESOURCE_DailySTAT()
		{
		}
		
		
		/// <summary>
		/// 统计标识
		/// </summary>		
		virtual public Guid DailyStatID
		{
			set
			{
				// Replaces the GUID that was generated at construction.
				this.dailyStatID = value;
			}
			
			get
			{
                return this.dailyStatID;				
			}
		}

        /// <summary>
        /// 统计名
        /// </summary>		
        virtual public string DailyStatName
        {
            set
            {
                this.dailyStatName = value;
            }
            
            get
            {
                return this.dailyStatName;				
			}
		}

		/// <summary>
        /// 统计描述
        /// </summary>		
		virtual public string DailyStatDesc
		{
			set
			{
                this.dailyStatDesc = value;
            }
            
            get
            {
                return this.dailyStatDesc;				
			}
		}

        /// <summary>
        /// 统计ID
        /// </summary>		
        virtual public Guid TID
        {
            // tID has no initializer, so TID reads Guid.Empty until it is set.
            set
            {
                this.tID = value;
            }

            get
            {
                return this.tID ;
            }
        }
        /// <summary>
        /// 加载参数
        /// </summary>		
        virtual public string LoadParms
        {
            set
            {
                // Stored as given. Nothing here parses or checks the parameter text.
                this.loadParms = value;
            }

            get
            {
                return this.loadParms;
            }
        }
        /// <summary>
        /// 统计过程
        /// </summary>		
        virtual public string StatProcedureParms
        {
            set
            {
                this.statProcedureParms = value;
            }

            get
            {
                return this.statProcedureParms;
            }
        }
        /// <summary>
        /// 统计URL
        /// </summary>		
        virtual public string DailyStatUrl
        {
            set
            {
                // Any string is accepted, including null.
                this.dailyStatUrl = value;
            }

            get
            {
                return this.dailyStatUrl;
            }
        }


		/// <summary>
		/// 资源所属的资源池的标识
		/// </summary>		
		virtual public string BelongPointID
		{
			set
			{
				this.belongPointID = value;
			}
			
			get
			{
				return this.belongPointID;				
			}
		}

		/// <summary>
		/// 资源所属的资源池的名称
		/// </summary>		
		virtual public string BelongResourceName
		{
			set
			{
				this.belongResourceName = value;
			}
			
			get
			{
				return this.belongResourceName;				
			}
		}
		/// <summary>
		/// 资源所属的资源池的描述
		/// </summary>		
		virtual public string BelongResourcetDesc
		{
			set
			{
				this.belongResourcedesc = value;
			}
			
			get
			{
				return this.belongResourcedesc;				
			}
		}
		/// <summary>
		/// 资源所属的资源池的类型
		/// </summary>		
		virtual public string BelongResourcetType
		{
			// Returns the same constant for every instance. This constant differs from the one
			// each of the other resource classes returns.
			get
			{
				return "0014";				
			}
		}
		/// <summary>
		/// 资源附加值
		/// </summary>		
		virtual public string ResourceAdditionalValue
		{
			set
			{
				this.resourceAdditionalValue = value;
			}
			
			get
			{
				return this.resourceAdditionalValue;				
			}
		}




    }
}
