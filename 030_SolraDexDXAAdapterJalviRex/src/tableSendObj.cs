/*
 * Carries one table's send request, made of a key string, a table code and an operation type,
 * which SendParaObj.Addtable copies into its parallel lists.
 */
namespace SolraDex.DXA.Adapter.JalviRex
{
    public class tableSendObj
    {
        public string Keys
        {
            get
            {
                return keys;
            }
            set
            {
                keys = value;
            }
        }

        public string TblCod
        {
            get
            {
                return tblCod;
            }
            set
            {
                tblCod = value;
            }
        }

        public EnumCommon.HandleTypes OperateType
        {
            get
            {
                return operateType;
            }
            set
            {
                operateType = value;
            }
        }
        private string keys;
        private string tblCod;
        private EnumCommon.HandleTypes operateType;

        /// <summary>
        /// The key string goes through CommonsMethod.GetLastSignDelete with "," before it is
        /// stored; the table code and type are kept as given.
        /// </summary>
        public tableSendObj(string key, string tblcod, EnumCommon.HandleTypes type)
        {
            key = CommonsMethod.GetLastSignDelete(key, ",");
            keys = key;
            tblCod = tblcod;
            operateType = type;
        }
    }
}
