/*
 * Holds one uploaded file: its original name, generated name, path relative to the application,
 * absolute path and bytes. Save writes the bytes to Path and Delete removes that file; both depend
 * on Path being set beforehand, as AttchmentManager.NewAttachment does.
 */
using System.Web;
using System.IO;
using SolraDex.BAP;

namespace SolraDex.ezWeb
{
    public class Attchment
    {
        private string id;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        private string nameOfSourceFile;

        public string NameOfSourceFile
        {
            get { return nameOfSourceFile; }
            set { nameOfSourceFile = value; }
        }
        /// <summary>
        /// 相对路径
        /// </summary>
        private string pathOfRelative;

        public string PathOfRelative
        {
            get { return pathOfRelative; }
            set { pathOfRelative = value; }
        }
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        
        /// <summary>
        /// 文件路径
        /// </summary>
        private string path;

        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        private byte[] data;

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public Attchment()
        { 
        
        }
        /// <summary>
        /// 保存附件到文件
        /// </summary>
        public void Save()
        {
            // The parent folder is created first because File.WriteAllBytes fails when the folder
            // is missing.
            string dir = Directory.GetParent(Path).ToString();
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }            
            // An existing file at Path is overwritten; null Data or Path throws.
            File.WriteAllBytes(Path, Data);
        }

        /// <summary>
        /// 删除附件落实
        /// </summary>
        public void Delete()
        {
            // A missing file is skipped, so calling Delete twice is harmless.
            if (File.Exists(Path))
            {
                File.Delete(Path);
            }
        }
    }
}
