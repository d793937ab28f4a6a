/*
 * Holds one table definition: its code, group code, description and integer settings, which
 * default to empty strings or 0. s_FieldsDefineDao joins field definitions to these tables on
 * tblcod, filters them by grpcod and reads tabledsc as a field's TblCpt.
 * s_FieldsDefine.Gets_InfsetDefine fetches an instance for a field's TblCod.
 */
namespace SolraDex.GBXXGL.Data
{
    public class s_InfsetDefine
    {
        private string tblCod = "";
        private string grpCod = "";
        private string tableDsc = "";
        private int isSingleRecord;
        /// <summary>
        /// The explicit 0 equals the int default, so TableProp starts at 0 like the other integer
        /// settings.
        /// </summary>
        private int tableProp=0;
        private int isUseCnt;
        private int isCanDel;


        public s_InfsetDefine()
        {

        }

        public string TblCod
        {
            get { return tblCod; }
            set { tblCod = value; }
        }

        public string GrpCod
        {
            get { return grpCod; }
            set { grpCod = value; }
        }

        public string TableDsc
        {
            get { return tableDsc; }
            set { tableDsc = value; }
        }

        public int IsSingleRecord
        {
            get { return isSingleRecord; }
            set { isSingleRecord = value; }
        }

        public int TableProp
        {
            get { return tableProp; }
            set { tableProp = value; }
        }

        public int IsUseCnt
        {
            get { return isUseCnt; }
            set { isUseCnt = value; }
        }

        public int IsCanDel
        {
            get { return isCanDel; }
            set { isCanDel = value; }
        }
    }
}
