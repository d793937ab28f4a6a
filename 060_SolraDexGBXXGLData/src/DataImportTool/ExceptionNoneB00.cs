/*
 * ApplicationException subclass that also keeps its message in a private field, returned by
 * GetError.
 */
using System;

namespace SolraDex.GBXXGL.Data.DataImportTool
{
    public class ExceptionNoneB00 : ApplicationException
    {
        private string error;
        private Exception innerException;
        public ExceptionNoneB00()
        {
        }
        public ExceptionNoneB00(string msg)
            : base(msg)
        {
            this.error = msg;
        }
        public ExceptionNoneB00(string msg, Exception innerException)
            : base(msg)
        {
            this.innerException = innerException;
            this.error = msg;
        }
        public string GetError()
        {
            // Returns null when the parameterless constructor was used, since only the message
            // constructors set this field.
            return this.error;
        }
    }
}
