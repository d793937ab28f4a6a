/*
 * Holds one role as plain get/set properties: node, position, id, name, description and a
 * deletable flag. A new instance gets a fresh ROLE_ID from Guid.NewGuid, so a new role needs no id
 * assigned before saving, and its name and description start empty.
 */
using System;

namespace SolraDex.User.Data
{
    /// <summary>
    /// 角色信息
    /// </summary>
    public class BAP_ROLE
    {
        public BAP_ROLE()
        {
        }

        private Guid nodeID;
        private Guid locationID;
        /// <summary>
        /// Each construction produces a new random id, including instances that are only
        /// placeholders.
        /// </summary>
        private Guid rOLE_ID = Guid.NewGuid();
        private string nAME = "";
        private string rOLE_DESC = "";
        /// <summary>
        /// This public field is the same storage that the IsCanDel property reads and writes.
        /// </summary>
        public int iscandel = 0;//是否可以删除  1:可以 0:不能


        #region 角色实体

        /// <summary>
        /// 角色ID
        /// </summary>
        public Guid ROLE_ID
        {
            get { return rOLE_ID; }
            set { rOLE_ID = value; }
        }

        /// <summary>
        /// 结点ID
        /// </summary>
        public Guid NodeID
        {
            get { return nodeID; }
            set { nodeID = value; }
        }

        /// <summary>
        /// 角色名称
        /// </summary>
        public string NAME
        {
            get { return nAME; }
            set { nAME = value; }
        }

        /// <summary>
        /// 角色描述
        /// </summary>
        public string ROLE_DESC
        {
            get { return rOLE_DESC; }
            set { rOLE_DESC = value; }
        }

        /// <summary>
        /// 是否可以删除  1:可以 0:不能
        /// </summary>
        public int IsCanDel
        {
            get { return iscandel; }
            set { iscandel = value; }
        }
        /// <summary>
        /// 职位
        /// </summary>
        public Guid LocationID
        {
            get { return locationID; }
            set { locationID = value; }
        }
        #endregion


    }
}
