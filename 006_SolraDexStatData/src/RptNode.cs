/*
 * Carries one node of a report tree for display: its name and description, its unit, catalog,
 * group and table ids, its depth, a type string, a sort order, and flags telling whether it has
 * children and neighbours among nodes or units. The values are only stored; nothing here links
 * nodes together or derives a flag. Whoever builds the tree must keep level, orderid and the has*
 * flags consistent with the actual node list.
 */
namespace SolraDex.Stat.Data
{
    /// <summary>
    /// 报表中的树节点，可能是目录，可能是程序模拟生成的 补充的节点。
    /// </summary>
    public class RptNode
    {
        private string m_Name;
        private string m_Desc;
        private string m_UID;
        private string m_CID;
        private string m_GID;
        private string m_TID;
        private int m_level;
        /// <summary>
        /// Set on its own, since the class holds no child list to derive it from.
        /// </summary>
        private bool m_hasChildren;
        private string m_type;
        private int m_orderid;
        /// <summary>
        /// hasNext and hasPre mark neighbouring nodes, and hasPreUnit and hasNextUnit mark
        /// neighbouring units. All four start false, so an unset node reads as having no
        /// neighbours.
        /// </summary>
        private bool m_hasNext;
        private bool m_hasPre;
        private bool m_hasPreUnit;
        private bool m_hasNextUnit;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public string Desc
        {
            get { return m_Desc; }
            set { m_Desc = value; }
        }

        public string UID
        {
            get { return m_UID; }
            set { m_UID = value; }
        }
        public string CID
        {
            get { return m_CID; }
            set { m_CID = value; }
        }
        public string GID
        {
            get { return m_GID; }
            set { m_GID = value; }
        }

        public string TID
        {
            get { return m_TID; }
            set { m_TID = value; }
        }


        public int level
        {
            get { return m_level; }
            set { m_level = value; }
        }

        public bool hasChildren
        {
            get { return m_hasChildren; }
            set { m_hasChildren = value; }
        }

        public string type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public int orderid
        {
            get { return m_orderid; }
            set { m_orderid = value; }
        }

        public bool hasNext
        {
            get { return m_hasNext; }
            set { m_hasNext = value; }
        }

        public bool hasPre
        {
            get { return m_hasPre; }
            set { m_hasPre = value; }
        }
        public bool hasPreUnit
        {
            get { return m_hasPreUnit; }
            set { m_hasPreUnit = value; }
        }
        
        public bool hasNextUnit
        {
            get { return m_hasNextUnit; }
            set { m_hasNextUnit = value; }
        }
    }
}
