/*
 * Three states numbered from 1, so the default value 0 matches none.
 */
namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    public enum Message_index_State
    {
        NotDone = 1,
        Done = 2,
        Abandon = 3
    }
}
