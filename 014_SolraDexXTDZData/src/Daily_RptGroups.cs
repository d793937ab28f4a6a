/*
 * Entity for a report group with a name, description, type text and a Cmpodr value; each string
 * starts as an empty string.
 */
using System;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// Daily_RptGroups 的摘要说明。
    /// </summary>
    public class Daily_RptGroups
    {
        /// <summary>
        /// A new Guid is generated for every instance, so a freshly constructed group already has a
        /// distinct key before Save.
        /// </summary>
        private Guid gid = System.Guid.NewGuid();
        /// <summary>
        /// 名称
        /// </summary>
        private string name = "";

        /// <summary>
        /// 描述
        /// </summary>
        private string description = "";

        /// <summary>
        /// 表类型
        /// </summary>
        private string grpType = "";

        /// <summary>
        /// Daily_RptGroupsDAO.GetGroupsByCid sorts on this column and substitutes 999 when it is
        /// null.
        /// </summary>
        private string cmpodr = "";
        public Daily_RptGroups()
        {
        }

        public Guid Gid
        {
            get { return gid; }
            set { gid = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// 表类型
        /// </summary>
        public string GrpType
        {
            get { return grpType; }
            set { grpType = value; }
        }

        public string Cmpodr
        {
            get { return cmpodr; }
            set { cmpodr = value; }
        }
    }
}
