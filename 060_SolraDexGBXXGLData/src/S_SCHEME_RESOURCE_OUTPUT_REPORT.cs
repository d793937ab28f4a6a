/*
 * Describes one statistical report output resource as a plain property bag for NHibernate. Its
 * virtual properties read and write private fields with no checks. ReportID gets a fresh GUID at
 * construction, and every string field starts empty rather than null. BelongResourcetType is a
 * fixed value with no setter, so every instance reports the same type.
 */
using System;

namespace SolraDex.GBXXGL.Data
{
    /// <summary>
    /// 类型备注：功能\输出相关
    /// 释义备注：统计统计报表输出的资源
    /// </summary>
    public class S_SCHEME_RESOURCE_OUTPUT_REPORT
    {
        /// <summary>
        /// 查询输出标识
        /// </summary>	
        private Guid reportID = Guid.NewGuid();
        /// <summary>
        /// 统计报表名称
        /// </summary>	
		private string reportName = "";
		/// <summary>
		/// 统计报表描述
		/// </summary>	
		private string reportDesc = "";
		
		/// <summary>
		/// 统计报表URL
		/// </summary>	
		private string outPutUrl = "";
        /// <summary>
        /// 输出事件
        /// </summary>	
        private string outPutEvent = "";
       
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
		/// Parameterless constructor. The defaults come from the field initializers.
		/// </summary>
		public S_SCHEME_RESOURCE_OUTPUT_REPORT()
		{
		}


        /// <summary>
        /// 查询输出标识
        /// </summary>		
          virtual public Guid ReportID
        {
              set
              {
                  // Replaces the GUID that was generated at construction.
                  this.reportID = value;
              }
              
            get
            {
                return this.reportID;				
			}
		}

          /// <summary>
          /// 统计报表名称
          /// </summary>

          virtual public string ReportName
        {
            set
            {
                this.reportName = value;
            }
            
            get
            {
                return this.reportName;				
			}
		}
		/// <summary>
        /// 统计报表描述
		/// </summary>		
		virtual public string ReportDesc
		{
			set
			{
                this.reportDesc = value;
            }
            
            get
            {
                return this.reportDesc;				
			}
		}
        /// <summary>
        /// 统计报表URL
        /// </summary>		
        virtual public string OutPutUrl
        {
            set
            {
                // Stored as given, with no URL format check.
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
                // Any text is accepted, including null.
                this.outPutEvent = value;
            }

            get
            {
                return this.outPutEvent;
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
			get
			{
                // Returns the same constant for every instance. It differs from the constant in
                // each other resource class here.
                return "0002";				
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
