/*
 * Keeps one process-wide set of named report parameters in static fields. InitParams adopts the
 * caller's dictionary and moves every picture parameter into a single ReportPicture entry built by
 * PictureDataSet. Assigning Params stores a dictionary as it is, without that step. Both paths
 * mark the parameters as initialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolraDex.Report.ExcelReport.Config;

namespace SolraDex.Report.ExcelReport.DataEngine
{
    /// <summary>
    /// 报表参数
    /// </summary>
    public static class ReportParam
    {
        /// <summary>
        /// 报表参数集合
        /// </summary>
        private static Dictionary<string, object> _params = new Dictionary<string, object>();

        /// <summary>
        /// 标识符，标志报表参数是否已经初始化
        /// </summary>
        private static bool _isInit = false;

        /// <summary>
        /// 初始化报表参数
        /// </summary>
        public static void InitParams(Dictionary<string, object> param)
        {
            //将参数初始化
            _params = param;
            //对参数进行预处理
            PreparingParams();
            // The flag is set only after preprocessing succeeds; if preprocessing throws, the flag
            // keeps its earlier value.
            _isInit = true;
        }

        /// <summary>
        /// 获取初始化标识符
        /// </summary>
        public static bool IsInit
        {
            get { return _isInit; }
        }

        /// <summary>
        /// 获取参数集合
        /// </summary>
        public static Dictionary<string, object> Params
        {
            get { return _params; }
            set
            {
                _isInit = true;
                _params = value;
            }
        }

        /// <summary>
        /// 预处理报表参数
        /// </summary>
        private static void PreparingParams()
        {
            // Picture keys are gathered first and removed only after the loop, because removing
            // from _params while enumerating its Keys would throw. Example: keys Title and
            // prefix+Logo end up as Title and ReportPicture. An existing ReportPicture key makes
            // the Add throw.
            Dictionary<string, object> picParam = new Dictionary<string, object>();
            bool hasPic = false;

            //取出参数集合中的所有图片参数
            foreach (string key in _params.Keys)
            {
                //如果该参数是一个以图片开头的参数名称
                if (key.IndexOf(ReportConstParams.PictureColumPrefix) == 0)
                {
                    hasPic = true;
                    picParam.Add(key, _params[key]);
                }
            }

            //如果报表中存在图片参数
            if (hasPic)
            {
                //生成一个数据表（Excel报表中以ReportPicture命名的数据表）来保存报表中的图片参数值
                PictureDataSet picSet = new PictureDataSet(picParam);
                //将ReportPicture数据表保存在报表参数集合中
                _params.Add("ReportPicture", picSet.DataSet);
                //将在报表参数中已被单独列出来的图片移除
                foreach (string key in picParam.Keys)
                {
                    // The removal, like the Add above, changes the dictionary passed to
                    // InitParams, because _params references that dictionary.
                    _params.Remove(key);
                }
            }
        }
    }
}
