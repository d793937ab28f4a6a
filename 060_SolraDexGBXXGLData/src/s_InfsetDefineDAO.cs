// s_InfsetDefineDAO: s_FieldsDefine.Gets_InfsetDefine() news this DAO and reads one information set by
// code. It reads the row the way s_FieldsDefineDao reads s_FieldsDefine rows (s_InfsetDefine is not an
// NHibernate entity in this assembly).
using System.Collections;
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

        // 061 batch maintenance (startPLWHAction, ListForConvene): the information sets that hold a
        // field the user may see (urSql, from UserRight.GetFieldsRight, yields sfdid) and that the
        // system marks for batch edit / batch add (the latter only multi-record sets). Rows as DataRow.
        public IList Gets_InfsetDefinUR(string urSql, string systemID)
        {
            return Rows("SELECT * FROM s_InfsetDefine d INNER JOIN (SELECT DISTINCT f.TblCod AS tc FROM s_FieldsDefine f" +
                " INNER JOIN S_FieldDefine_SysID sfs ON sfs.S_FieldDefineID = f.ID AND sfs.IsBatchEdit = 1 AND sfs.SystemID = @sys" +
                " INNER JOIN (" + urSql + ") ur ON ur.sfdid = f.ID) t ON t.tc = d.TblCod", systemID);
        }

        public IList Get_NoSingleRecordUR(string urSql, string systemID)
        {
            return Rows("SELECT * FROM s_InfsetDefine d INNER JOIN (SELECT DISTINCT f.TblCod AS tc FROM s_FieldsDefine f" +
                " INNER JOIN S_FieldDefine_SysID sfs ON sfs.S_FieldDefineID = f.ID AND sfs.IsBatchAdd = 1 AND sfs.SystemID = @sys" +
                " INNER JOIN (" + urSql + ") ur ON ur.sfdid = f.ID) t ON t.tc = d.TblCod WHERE d.IsSingleRecord = 0", systemID);
        }

        private static IList Rows(string sql, string systemID)
        {
            IList li = new ArrayList();
            foreach (DataRow dr in DataSource.ExecuteQueryDs(sql, new MySqlParameter[] { new MySqlParameter("@sys", systemID) }).Tables[0].Rows)
                li.Add(dr);
            return li;
        }

        private static int Num(object v)
        {
            return v == System.DBNull.Value ? 0 : System.Convert.ToInt32(v);
        }
    }
}
