/*
 * Describes one report template and derives database names and lookups from its keys. Plain fields
 * hold stored values, while several getters compute or fetch data on demand. DtSqlTyp queries
 * stat_rptrcdfn on every read; Single, Cid and DtCellStat fetch once and cache the result;
 * ViewName, TempTableName and SpName build object names from Tid. Tid and CrtDataTyp should be set
 * before Single or DtCellStat is first read, because cached results are not recomputed when those
 * keys change.
 */
using NHibernate;
using System;
using System.Data;
namespace SolraDex.Stat.Data
{
    public class Stat_RptTemplates
    {
        /// <summary>
        /// Left as Guid.Empty until set, whereas tid gets a fresh Guid for each instance.
        /// </summary>
        private System.Guid gid;
        private Guid tid=Guid.NewGuid();
        private string name="";
        private string description="";
        private DateTime createdate = DateTime.Now;
        private DateTime updatedate = DateTime.Now;
        private int crtDataTyp;
        private bool single;
        /// <summary>
        /// True until Single has computed its value once; there is no setter, so the cached answer
        /// lasts for the object's lifetime.
        /// </summary>
        private bool notInitSingle = true;
        private int joinId;
        private int prnState;
        private string sqlView;
        private string compt="";
        private string cmpodr="";
        private string cid;
        private DataTable dtCellStat;
        private string mainTbl="A01";
        public Stat_RptTemplates(){
        }
        #region properties
        public Guid Gid
        {
            get { return this.gid; }
            set { this.gid = value; }
        }
        public Guid Tid
        {
            get { return this.tid; }
            set { this.tid = value; }
        }
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }
        public DateTime Createdate
        {
            get { return this.createdate; }
            set { this.createdate = value; }
        }
        public DateTime Updatedate
        {
            get { return this.updatedate; }
            set { this.updatedate = value; }
        }
        public int CrtDataTyp
        {
            get { return this.crtDataTyp; }
            set { this.crtDataTyp = value; }
        }
        public bool Single
        {
            get
            {
                // The first read runs DtSqlTyp and records whether exactly one distinct sqlTyp
                // came back; later reads return that stored flag without touching the database.
                if (notInitSingle)
                {
                    DataTable dtSqlTyp = DtSqlTyp;
                    this.single = (dtSqlTyp.Rows.Count == 1);
                    notInitSingle = false;
                }
                return this.single;
            }
        }
        public DataTable DtSqlTyp
        {
            get
            {
                // Collects the distinct sqlTyp values for this template, excluding types 4 and
                // 100; {1} is filled with a rowid/colid filter chosen from CrtDataTyp.
                string sql = "select distinct sqlTyp from stat_rptrcdfn where tid='{0}' and sqlTyp<>'4' and sqlTyp<>'100' and {1}";
                DataTable dtSqlTyp;
                // With CrtDataTyp 1, only entries with rowid 0 and a nonzero colid are counted;
                // any other value uses a nonzero rowid with colid 0.
                if (CrtDataTyp == 1)
                {
                    sql = string.Format(sql, Tid, "rowid=0 and colid<>0");
                }
                else
                {
                    sql = string.Format(sql, Tid, "rowid<>0 and colid=0");
                }
                dtSqlTyp = DataSource.ExecuteQuery(sql);
                // If that filter matches nothing, the query is repeated over entries where both
                // rowid and colid are nonzero.
                if (dtSqlTyp.Rows.Count == 0)
                {
                    sql = "select distinct sqlTyp from stat_rptrcdfn where tid='{0}' and sqlTyp<>'4' and sqlTyp<>'100' and {1}";
                    sql = string.Format(sql, Tid, "(rowid<>0 and colid<>0)");
                    dtSqlTyp = DataSource.ExecuteQuery(sql);
                }
                return dtSqlTyp;
            }
        }
        public string Compt
        {
            get { return this.compt; }
            set { this.compt = value; }
        }
        public string Cmpodr
        {
            get { return this.cmpodr; }
            set { this.cmpodr = value; }
        }
        public int JoinId
        {
            get { return this.joinId; }
            set { this.joinId = value; }
        }
        public int PrnState
        {
            get { return this.prnState; }
            set { this.prnState = value; }
        }
        public string MainTable
        {
            get { return this.mainTbl; }
            set { this.mainTbl = value; }
        }
        public string MainColumn
        {
            get 
            {
                string mainColumn = "A00";
                // Maps A01 to A00, B01 to B00 and D01 to D00; any other table name falls back to
                // A00.
                switch (MainTable)
                {
                    case "A01":
                        mainColumn ="A00";
                        break;
                    case "B01":
                        mainColumn ="B00";
                        break;
                    case "D01":
                        mainColumn ="D00";
                        break;
                    default:
                        break;
                }
                return mainColumn; 
            }
        }
        public string ViewName
        {
            get
            {
                // The Guid uses its default hyphenated format, giving a name such as
                // Stat_TemplateView followed by 36 characters; TempTableName and SpName follow the
                // same pattern with their own prefixes.
                string viewName = string.Format("Stat_TemplateView{0}", tid.ToString());
                return viewName;
            }
        }
        public string TempTableName
        {
            get
            {
                string tampTableName = string.Format("Stat_TemplateTempTable{0}", tid.ToString());
                return tampTableName;
            }
        }
        public string SpName
        {
            get 
            {
                string spName = string.Format("Stat_AutoData{0}", tid);
                return spName;
            }
        }
        public string SqlView
        {
            get { return this.sqlView; }
            set { this.sqlView = value; }
        }
		public string Cid
		{
			get
			{ 
				// Looks up the value by gid. The ExecuteScalar result is joined with an empty
				// string, so null becomes empty; because an empty cid fails this check again, a
				// lookup that finds nothing is repeated on every read.
				if (string.IsNullOrEmpty(cid))
				{
					string sql = "select cid from Stat_RptGroupsCatalog_R where gid='{0}'";
					sql = string.Format(sql,gid);
					cid = DataSource.ExecuteScalar(sql) + string.Empty;
				}
					return cid;
			}
		}
        public DataTable DtCellStat
        {
            get
            {
                // Loaded on first read for the current tid and kept afterwards; setting Tid later
                // does not reload it.
                if(dtCellStat==null)
                {
                    string sql = "select * from Stat_RptCellState where tid='{0}'";
                    sql = string.Format(sql, tid.ToString());
                    dtCellStat = DataSource.ExecuteQuery(sql);
                }
                return dtCellStat;
            }
        }
        #endregion properties
    }
}
