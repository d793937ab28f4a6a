/*
 * Holds process-wide report settings in static fields that all callers share. The fields are read
 * and written without locking. ReportConfig starts as a new ReportConfigModel, and
 * DefaultDataSourceName stays null until it is set.
 */
using com.fenterel.report.utils;
using com.fenterel.bases.util;
namespace com.fenterel.report.usermodel
{
    /// <summary>
    ///    报表上下文(具有全局性的属性，如配置文件)
    /// </summary>
    public class Context
    {
        //reportConfig
        private static ReportConfigModel reportConfig = new ReportConfigModel();

        public static ReportConfigModel ReportConfig
        {
          get{return reportConfig;}
          set{reportConfig = value;}
        }

        //defaultDataSoureName
        private static string defaultDataSoureName;
        public static string DefaultDataSourceName
        {
            get{return defaultDataSoureName;}
            set { defaultDataSoureName = value; }
        }
     }
}
