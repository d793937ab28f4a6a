/*
 * Declares a public class with no members.
 */
namespace SolraDex.UnStructured.Interface
{
    public class IndexCollection
    {
    }
}
