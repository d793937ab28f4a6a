// Stands for GlobalVar of the namespace SolraDex.DXA.Adapter.Common.Utils, which ObbevikCommon
// imported and which exists nowhere: TransPackage is how many keys obbevikWithPerson puts in one
// send bag; int.MaxValue sends all keys in one bag.
namespace SolraDex.Dyxxgl.Data.Common
{
    internal static class GlobalVar
    {
        public static int TransPackage = int.MaxValue;
    }
}
