/*
 * Holds the stored files of one template: a file name and three byte arrays for Excel, cell and
 * other data.
 */
using System;

namespace SolraDex.XTDZ.Data
{
    public class Daily_RptTemplate_Files
    {
        public Daily_RptTemplate_Files()
        {
        }
        /// <summary>
        /// Each new instance gets a fresh Guid, so FileId is unique unless a loaded or assigned
        /// value replaces it.
        /// </summary>
        private System.Guid fileId = System.Guid.NewGuid();
        public System.Guid FileId
        {
            get { return fileId; }
            set { fileId = value; }
        }

        /// <summary>
        /// FileName starts as the empty string, while the three byte arrays start as null.
        /// </summary>
        private string fileName = "";
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        byte[] fileExcelData;
        public byte[] FileExcelData
        {
            get { return fileExcelData; }
            set { fileExcelData = value; }
        }
        byte[] fileCellData;
        public byte[] FileCellData
        {
            get { return fileCellData; }
            set { fileCellData = value; }
        }

        byte[] fileOtherData;
        public byte[] FileOtherData
        {
            get { return fileOtherData; }
            set { fileOtherData = value; }
        }
    }
}
