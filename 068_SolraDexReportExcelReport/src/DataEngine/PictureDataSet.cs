/*
 * Builds a DataTable named ReportPicture from the parameters whose keys start with the picture
 * prefix: one Object column per key, with cells holding image bytes. The constructor does all the
 * work, so DataSet and HasPictureParam are fixed once the object is built. DataSet stays null when
 * no key matches. Rows are filled up to the length of the longest path list, and errors are logged
 * and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;

using SolraDex.Report.ExcelReport.Config;
using SolraDex.Framework.Logging;

namespace SolraDex.Report.ExcelReport.DataEngine
{
    /// <summary>
    /// 报表需要的图片数据集合
    /// </summary>
    internal class PictureDataSet
    {
        private DataTable _pictureDateSet;
        private bool _hasPictureParam = false;

        public PictureDataSet(Dictionary<string, object> param)
        {
            CreatePictureDataSet(param);
        }

        /// <summary>
        /// 是否包含自定义报表的输出参数
        /// </summary>
        public bool HasPictureParam
        {
            get { return _hasPictureParam; }
        }

        /// <summary>
        /// 自定应报表的输出数组
        /// </summary>
        public DataTable DataSet
        {
            get { return _pictureDateSet; }
        }

        private void CreatePictureDataSet(Dictionary<string, object> param)
        {
            try
            {
                Dictionary<string, List<string>> picturePathDictionary = new Dictionary<string, List<string>>();
                //遍历基本名称相同的列，键为列的基本名称（去掉后续的编号）
                string columnKeyName = string.Empty;
                //数据集的长度，以最长列表的长度为依据
                int count = 1;

                //对元数据集进行预处理，生成预备数据集
                foreach (string key in param.Keys)
                {
                    if (key.IndexOf(ReportConstParams.PictureColumPrefix) == 0)
                    {
                        _hasPictureParam = true;
                        columnKeyName = key.Replace(ReportConstParams.PictureColumPrefix, "");
                        // The column name is the key without the prefix. Each value may be a
                        // single string or a List<string>: it is first stored as a one-item list
                        // (holding null if the value is not a string), then replaced by the list
                        // when it is one.
                        picturePathDictionary.Add(key.Replace(ReportConstParams.PictureColumPrefix, ""), new List<string>() { param[key] as string });

                        List<string> columnValues = param[key] as List<string>;
                        if (columnValues != null)
                        {
                            picturePathDictionary[columnKeyName] = columnValues;

                            // count is the longest list length and is at least 1; for example,
                            // lists of 3 and 5 paths give 5 rows.
                            count = Math.Max(count, columnValues.Count);//获取最大图片计数
                        }
                    }
                }

                if (_hasPictureParam)
                {
                    _pictureDateSet = new DataTable("ReportPicture");
                    foreach (string key in picturePathDictionary.Keys)
                    {
                        string columnName = key;

                        DataColumn column = new DataColumn(columnName, typeof(Object));

                        _pictureDateSet.Columns.Add(column);
                    }

                    DataRow row = null;
                    for (int i = 0; i < count; i++)
                    {
                        row = _pictureDateSet.NewRow();

                        foreach (string key in picturePathDictionary.Keys)
                        {
                            string columnName = key;

                            // Shorter lists leave their later cells empty; with lists of 3 and 5
                            // paths, rows 4 and 5 have no value in the shorter column.
                            if (picturePathDictionary[columnName].Count > i)
                            {
                                // Each path is resolved with GetPictureFullName and read into
                                // bytes; a file that does not exist gives null.
                                row[columnName] = PictureHelper.Instance().GetDataByPicturenFullName(PictureHelper.Instance().GetPictureFullName(picturePathDictionary[columnName][i]));
                            }
                        }

                        _pictureDateSet.Rows.Add(row);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance().Error("处理自定应报表图片过程中发生错误！错误信息：" + Environment.NewLine + e.ToString());
                throw e;
            }
        }
    }
}
