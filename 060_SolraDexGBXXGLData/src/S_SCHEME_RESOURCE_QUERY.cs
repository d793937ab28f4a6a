/*
 * Describes one query resource as a plain property bag for NHibernate. Every property is virtual
 * and reads or writes a private field with no checks. Only QueryID gets a fresh GUID at
 * construction. TemplateID and DisplayTemplateID stay Guid.Empty, and ShowSub stays 0, until they
 * are assigned. String fields start as empty strings rather than null. BelongResourcetType is a
 * fixed value with no setter.
 */
using System;

namespace SolraDex.GBXXGL.Data
{
    public class S_SCHEME_RESOURCE_QUERY
    {
        /// <summary>
        /// 查询条件标识
        /// </summary>	
        private Guid templateID;
         /// <summary>
        /// 查询显示模板标识
        /// </summary>	
        private Guid displayTemplateID;
        /// <summary>
        /// 是否显示查询条件
        /// </summary>	
          private int showsub;
        /// <summary>
        /// 查询模板标识
        /// </summary>	
        private Guid queryID = Guid.NewGuid();
        /// <summary>
        /// 查询模板名称
        /// </summary>	
		private string queryName = "";
		/// <summary>
		/// 查询描述
		/// </summary>	
		private string queryDesc = "";
        /// <summary>
        /// 查询参数
        /// </summary>	
		private string templateParams = "";
		/// <summary>
		/// 查询URL
		/// </summary>	
		private string queryUrl = "";
        /// <summary>
        /// 状态栏内容
        /// </summary>	
        private string queryParms = "";
        /// <summary>
        /// the down  titile event name
        /// </summary>	
        private string titleevent = "";
        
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
		/// Parameterless constructor. The defaults come from the field initializers.
		/// </summary>
		public S_SCHEME_RESOURCE_QUERY()
		{
		}


        /// <summary>
        /// 查询模板标识
        /// </summary>		
          virtual public Guid QueryID
        {
              set
              {
                  // Replaces the GUID that was generated at construction.
                  this.queryID = value;
              }
              
            get
            {
                return this.queryID;				
			}
		}

          /// <summary>
          /// 查询模板名称
          /// </summary>

          virtual public string QueryName
        {
            set
            {
                this.queryName = value;
            }
            
            get
            {
                return this.queryName;				
			}
		}
		/// <summary>
        /// 查询模板描述
		/// </summary>		
		virtual public string QueryDesc
		{
			set
			{
                this.queryDesc = value;
            }
            
            get
            {
                return this.queryDesc;				
			}
		}
        /// <summary>
        /// 查询条件标识
        /// </summary>		
        virtual public Guid TemplateID
		{
			set
			{
                // templateID has no initializer, so this reads Guid.Empty until it is set.
                this.templateID = value;
            }
            
            get
            {
                return this.templateID;				
			}
		}
        /// <summary>
        /// 查询参数
        /// </summary>		
        virtual public string TemplateParams
        {
            set
            {
                // Stored as given. Nothing here parses the parameter text.
                this.templateParams = value;
            }

            get
            {
                return this.templateParams;
            }
        }
        /// <summary>
        /// 查询显示模板标识
        /// </summary>		
        virtual public Guid DisplayTemplateID
        {
            set
            {
                // displayTemplateID also has no initializer, so it reads Guid.Empty until it is
                // set.
                this.displayTemplateID = value;
            }

            get
            {
                return this.displayTemplateID;
            }
        }
        /// <summary>
        /// 查询URL
        /// </summary>		
        virtual public string QueryUrl
        {
            set
            {
                this.queryUrl = value;
            }

            get
            {
                return this.queryUrl;
            }
        }
        /// <summary>
        /// 状态栏内容
        /// </summary>		
        virtual public string QueryParms
        {
            set
            {
                // Any string is accepted, including null.
                this.queryParms = value;
            }

            get
            {
                return this.queryParms;
            }
        }
        /// <summary>
        /// the down  titile event name
        /// </summary>		
        virtual public string TitleEvent
        {
            set
            {
                // Stored as given, with no check of the event name.
                this.titleevent = value;
            }

            get
            {
                return this.titleevent;
            }
        }
        /// <summary>
        /// 查询条件是否显示
        /// </summary>		
        virtual public int ShowSub
        {
            set
            {
                // Any int is accepted, because the property is an int rather than a bool. The
                // field starts at 0.
                this.showsub = value;
            }

            get
            {
                return this.showsub;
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
			get
			{
                // Returns the same constant for every instance. It differs from the constant in
                // each other resource class here.
                return "0008";				
			}
		}
		/// <summary>
		/// 资源附加值
		/// </summary>		
		virtual public string ResourceAdditionalValue
		{
			set
			{
				// Accepts any string. The default is empty.
				this.resourceAdditionalValue = value;
			}
			
			get
			{
				return this.resourceAdditionalValue;				
			}
		}
    }
}
