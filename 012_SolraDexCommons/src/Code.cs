/*
 * Holds one code entry as plain mutable state: four strings (DmGrp, DmCod, DmCpt, DmID) and two
 * flags, each behind an unchecked get/set property.
 */
using System;

namespace SolraDex.Commons
{
    public class Code
    {
        private String m_DmGrp;
        private String m_DmCod;
        private String m_DmCpt;
        private String m_DmID;

        /// <summary>
        /// A new Code reports false for both flags and null for all four strings until a caller
        /// assigns them.
        /// </summary>
        private bool m_IsValid;

        private bool m_HasChildren;

        public Code()
        {
        }

        public string DmGrp
        {
            get { return m_DmGrp; }
            set { m_DmGrp = value; }
        }

        public string DmCod
        {
            get { return m_DmCod; }
            set { m_DmCod = value; }
        }

        public string DmCpt
        {
            get { return m_DmCpt; }
            set { m_DmCpt = value; }
        }

        public string DmID
        {
            get { return m_DmID; }
            set { m_DmID = value; }
        }

        public bool IsValid
        {
            get { return m_IsValid; }
            set { m_IsValid = value; }
        }

        public bool HasChildren
        {
            get { return m_HasChildren; }
            set { m_HasChildren = value; }
        }
    }
}
