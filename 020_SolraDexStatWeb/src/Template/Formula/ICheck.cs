/*
 * Declares a contract that checks a formula string and returns pass or fail.
 */
namespace SolraDex.Stat.Web.Template.Formula
{
    public interface ICheck
    {
        bool Check(string formula);
    }
}
