/*
 * Declares a contract for processing one uploaded HttpPostedFile from a web request.
 */
using System.Web;

namespace SolraDex.BAP.Util
{
    public interface IFileHandler
    {
        void Process(HttpPostedFile file);
    }
}
