/*
 * Holds one template file record: a Guid key, a name and three optional byte arrays, exposed
 * through get/set properties that do no checks.
 */
using System;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// Stat_RptTemplates 的摘要说明。
    /// </summary>
    public class Stat_RptTemplate_Files
    {
        /// <summary>
        /// Each new instance gets a fresh random Guid, so an object saved without setting FileId
        /// still has its own key.
        /// </summary>
        private Guid fileId = Guid.NewGuid();
        private String fileName = "";
        /// <summary>
        /// The three byte arrays start as null, not as empty arrays, until they are assigned.
        /// </summary>
        private byte[] fileExcelData;
        private byte[] fileCellData;
        private byte[] fileOtherData;

        #region Stat_RptTemplates
        public Stat_RptTemplate_Files()
        {
        }
        #endregion

        #region 属性
        public Guid FileId
        {
            get { return fileId; }
            set { fileId = value; }
        }
        public String FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        public byte[] FileExcelData
        {
            get
            {
                return fileExcelData;
            }
            set
            {
                fileExcelData = value;
            }
        }
        public byte[] FileCellData
        {
            get
            {
                return fileCellData;
            }
            set
            {
                fileCellData = value;
            }
        }
        public byte[] FileOtherData
        {
            get
            {
                return fileOtherData;
            }
            set
            {
                fileOtherData = value;
            }
        }


        #endregion
    }
}
