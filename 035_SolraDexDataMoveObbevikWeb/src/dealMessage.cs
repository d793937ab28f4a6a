using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Constant;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMoveObbevik.Data;
using System.Web;

namespace SolraDex.DataMoveObbevik.Web
{
    class dealMessage
    {
    }
}
