/*
 * A forward that carries a file on disk and the name to offer it under, with the name defaulting
 * to the file's own name.
 */
using System;
using System.Web;
using NVelocity.Context;
using NVelocity;
using SolraDex.ezWeb.Template;
using System.IO;
namespace SolraDex.ezWeb.Action
{
    public class FileForward : ActionForward
    {
        private FileInfo _fi;

        public FileInfo fi
        {
            get { return _fi; }
            set { _fi = value; }
        }

        private string _fileName;

        public string fileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public FileForward(FileInfo fi,string fileName)
        {
            this.fi = fi;
            // With fileName null or empty, fi.Name is used, e.g. a FileInfo for report.pdf gives
            // "report.pdf"; a null fi then throws NullReferenceException.
            this.fileName = (string.IsNullOrEmpty(fileName) ? fi.Name : fileName);
        }
    }
}
