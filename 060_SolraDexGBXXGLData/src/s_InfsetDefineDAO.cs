// Missing from this folder: s_FieldsDefine.Gets_InfsetDefine() news this DAO and reads one
// information set by code. Written from that caller; it reads the row the way s_FieldsDefineDao
// reads s_FieldsDefine rows (s_InfsetDefine is not an NHibernate entity in this assembly).
using System.Data;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Data
{
    public class s_InfsetDefineDAO
    {
        public s_InfsetDefine Gets_InfsetDefine(string tblCod)
        {
            DataTable dt = DataSource.ExecuteQueryDs("SELECT * FROM s_InfsetDefine WHERE TblCod = @tblcod",
                new MySqlParameter[] { new MySqlParameter("@tblcod", tblCod) }).Tables[0];
            if (dt.Rows.Count == 0) return null;
            DataRow dr = dt.Rows[0];
            s_InfsetDefine def = new s_InfsetDefine();
            def.TblCod = dr["TblCod"].ToString();
            def.GrpCod = dr["GrpCod"].ToString();
            def.TableDsc = dr["TableDsc"].ToString();
            def.IsSingleRecord = Num(dr["IsSingleRecord"]);
            def.TableProp = Num(dr["TableProp"]);
            def.IsUseCnt = Num(dr["IsUseCnt"]);
            def.IsCanDel = Num(dr["IsCanDel"]);
            return def;
        }

        private static int Num(object v)
        {
            return v == System.DBNull.Value ? 0 : System.Convert.ToInt32(v);
        }
    }
}
