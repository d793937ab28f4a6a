/*
 * Holds one query function definition as a plain entity: an integer ID, name, mode, description
 * and parameter text, the table and field codes it applies to, a field type, and an integer Fnt99.
 */
namespace SolraDex.Commons.Data
{
    public class s_Qry_Function
    {
        /// <summary>
        /// No initializer, so a new instance has FntId 0 until one is assigned.
        /// </summary>
        private int fntId;
        /// <summary>
        /// Every other field is initialized, so strings start empty and Fnt99 starts at zero;
        /// getters return no null unless a caller assigns one.
        /// </summary>
        private int fnt99 = 0;
        private string fntName = "";
        private string fntMode = "";
        private string tblCod = "";
        private string fldCod = "";
        private string fntDesc = "";
        private string fldTyp = "";
        private string fntPmt = "";

        public s_Qry_Function()
        {
        }

        public int FntId
        {
            get { return fntId; }
            set { fntId = value; }
        }

        public string FntName
        {
            get { return fntName; }
            set { fntName = value; }
        }

        public string FntMode
        {
            get { return fntMode; }
            set { fntMode = value; }
        }

        public string TblCod
        {
            get { return tblCod; }
            set { tblCod = value; }
        }

        public string FldCod
        {
            get { return fldCod; }
            set { fldCod = value; }
        }

        public string FntDesc
        {
            get { return fntDesc; }
            set { fntDesc = value; }
        }


        public int Fnt99
        {
            get { return fnt99; }
            set { fnt99 = value; }
        }

        public string FldTyp
        {
            get { return fldTyp; }
            set { fldTyp = value; }
        }	

        public string FntPmt
        {
            get { return fntPmt; }
            set { fntPmt = value; }
        }	
    }
}
