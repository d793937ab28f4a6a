/*
 * Describes one output list resource as a plain property bag for NHibernate. Its virtual
 * properties read and write private fields with no checks. ListID gets a new GUID at construction,
 * and every string starts as an empty string rather than null. BelongResourcetType is a fixed
 * value with no setter. The GBJB03 property is backed by a field named jb03.
 */
using System;

namespace SolraDex.GBXXGL.Data
{
    public class S_SCHEME_RESOURCE_OUTPUT_LIST
    {
        /// <summary>
        /// 输出列表标识
        /// </summary>	
        private Guid listID = Guid.NewGuid();
        /// <summary>
        /// 输出列表名称
        /// </summary>	
		private string listName = "";
		/// <summary>
		/// 输出列表描述
		/// </summary>	
		private string listDesc = "";
		/// <summary>
		/// 输出列表URL
		/// </summary>	
		private string outPutUrl = "";
        /// <summary>
        /// 输出事件
        /// </summary>	
        private string outPutEvent = "";
        /// <summary>
        /// 输出类
        /// </summary>	
        private string outPutSqlNodeID = "";
        /// <summary>
        /// 输出模板名称
        /// </summary>	
        private string outPutTempName = "";
      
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
        /// 国标的行政区划级别
        /// </summary>
        private string jb03 = "";


        /// <summary>
        /// Parameterless constructor. All defaults come from the field initializers.
        /// </summary>
        public S_SCHEME_RESOURCE_OUTPUT_LIST()
		{
		}


        /// <summary>
        /// 输出列表标识
        /// </summary>		
          virtual public Guid ListID
        {
              set
              {
                  // Replaces the GUID that was generated at construction.
                  this.listID = value;
              }
              
            get
            {
                return this.listID;				
			}
		}

          /// <summary>
          /// 输出列表名称
          /// </summary>

          virtual public string ListName
        {
            set
            {
                this.listName = value;
            }
            
            get
            {
                return this.listName;				
			}
		}
		/// <summary>
        /// 输出列表描述
		/// </summary>		
		virtual public string ListDesc
		{
			set
			{
                this.listDesc = value;
            }
            
            get
            {
                return this.listDesc;				
			}
		}
        /// <summary>
        /// 输出列表URL
        /// </summary>		
		virtual public string OutPutUrl
		{
			set
			{
                // Stored as given, with no format check.
                this.outPutUrl = value;
            }
            
            get
            {
                return this.outPutUrl;				
			}
		}
        /// <summary>
        /// 输出事件
        /// </summary>		
        virtual public string OutPutEvent
        {
            set
            {
                this.outPutEvent = value;
            }

            get
            {
                return this.outPutEvent;
            }
        }
        /// <summary>
        /// 输出类
        /// </summary>		
        virtual public string OutPutSqlNodeID
        {
            set
            {
                // Any text is accepted, including null.
                this.outPutSqlNodeID = value;
            }

            get
            {
                return this.outPutSqlNodeID;
            }
        }
        /// <summary>
        /// 输出模板名称
        /// </summary>		
        virtual public string OutPutTempName
        {
            set
            {
                this.outPutTempName = value;
            }

            get
            {
                return this.outPutTempName;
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
			// Returns the same constant for every instance. It differs from the constant in each
			// other resource class here.
			get
			{
				return "0003";				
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
         /// <summary>
        /// 国标的行政区划级别
        /// </summary>		
        virtual public string GBJB03
        {
            set
            {
                // The field is jb03 while the property is GBJB03, so a search for one name will
                // not find the other.
                this.jb03 = value;
            }

            get
            {
                return this.jb03;
            }
        }



    }
}
