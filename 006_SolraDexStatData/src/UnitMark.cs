/*
 * Holds five strings: Gid, Cid, a name, a mark and cmpodr. It only stores what callers set, so
 * every member starts null and nothing is parsed or checked.
 */
namespace SolraDex.Stat.Data
{
    public class UnitMark
    {
        private string m_Gid;
        private string m_mark;
        private string m_Cid;
        private string m_name;
        private string m_cmpodr;

        public UnitMark()
        {
        }

        public string Gid
        {
            get { return m_Gid; }
            set { m_Gid = value; }
        }

        /// <summary>
        /// The properties mark, name and cmpodr are lower-case, unlike Gid and Cid, so callers
        /// binding by name must match that case.
        /// </summary>
        public string mark
        {
            get { return m_mark; }
            set { m_mark = value; }
        }

        public string Cid
        {
            get { return m_Cid; }
            set { m_Cid = value; }
        }

        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string cmpodr
        {
            get { return m_cmpodr; }
            set { m_cmpodr = value; }
        }
    }
}
