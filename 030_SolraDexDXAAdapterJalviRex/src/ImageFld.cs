// ImageFld: one image-column value queued among the SQL of DataSource.ExecuteNonQueryLst (030, 050),
// which write Content into TblCod.FldCod where KeyCod = KeyValue.
namespace SolraDex.DXA.Adapter.JalviRex
{
    public class ImageFld
    {
        public string TblCod;
        public string FldCod;
        public string KeyCod;
        public object Content;
        public object KeyValue;
    }
}
