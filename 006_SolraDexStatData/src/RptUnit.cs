/*
 * Models a department as a tree member, with a parent link and a list of child units alongside its
 * code, levels, type and sort order. The two links are independent: setting Parent does not add
 * the unit to the parent's Children. hasChildren is stored rather than computed from the list, so
 * builders must update all three together.
 */
using System.Collections;

namespace SolraDex.Stat.Data
{
    /// <summary>
    /// 报表中的部门级别，可以做成面向对象的树形成员。
    /// </summary>
    public class RptUnit
    {
        private string m_UID, m_DeptName;
        private bool m_hasChildren;
        private int m_level;
        private string m_dmParentCod;
        /// <summary>
        /// Three int fields share one declaration, and all are 0 until set.
        /// </summary>
        private int m_dmParentLev, m_UnitLevel, m_UnitType;
        private string m_type;

        private int m_orderid;

        /// <summary>
        /// Null marks a root until a parent is assigned.
        /// </summary>
        private RptUnit parent;
        /// <summary>
        /// Starts as an empty ArrayList so a new unit can take children at once; it becomes null
        /// only if null is assigned through the setter.
        /// </summary>
        private IList children = new ArrayList();

        public string UID
        {
            get { return m_UID; }
            set { m_UID = value; }
        }

        public string DeptName
        {
            get { return m_DeptName; }
            set { m_DeptName = value; }
        }

        public bool hasChildren
        {
            get { return m_hasChildren; }
            set { m_hasChildren = value; }
        }

        public int level
        {
            get { return m_level; }

            set { m_level = value; }
        }

        public string dmParentCod
        {
            get { return m_dmParentCod; }
            set { m_dmParentCod = value; }
        }

        public int dmParentLev
        {
            get { return m_dmParentLev; }
            set { m_dmParentLev = value; }
        }

        public int UnitLevel
        {
            get { return m_UnitLevel; }

            set
            {
                m_UnitLevel = value;
            }
        }

        public int UnitType
        {
            get { return m_UnitType; }
            set { m_UnitType = value; }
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

        public IList Children
        {
            get { return children; }
            set { children = value; }
        }

        public RptUnit Parent
        {
            get { return parent; }
            set { parent = value; }
        }
    }
}
