/*
 * Declares an empty class with no members.
 */
using SolraDex.ezWeb.Action;
using static SolraDex.ezWeb.Constant;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMoveObbevik.Data;
using System.Web;

namespace SolraDex.DataMoveObbevik.Web
{
    class dealMessage
    {
    }
}
