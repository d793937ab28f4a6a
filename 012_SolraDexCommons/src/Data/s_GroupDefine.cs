/*
 * Maps one s_GroupDefine row: a string group code (GrpCod), which s_GroupDefineDAO uses as the
 * lookup and delete key, a display description, and integer fields for group type and
 * deletability.
 */
namespace SolraDex.Commons.Data
{
    /// <summary>
    /// 表s_GroupDefine
    /// </summary>
    public class s_GroupDefine
    {
        private int groupProp;
        private int isCanDel;
        /// <summary>
        /// Strings start empty rather than null, so a new instance returns an empty GrpCod and
        /// GroupDsc.
        /// </summary>
        private string grpCod = "";
        private string groupDsc = "";

        public s_GroupDefine()
        {
        }

        /// <summary>
        /// 组编号
        /// </summary>
        public string GrpCod
        {
            get { return grpCod; }
            set { grpCod = value; }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string GroupDsc
        {
            get { return groupDsc; }
            set { groupDsc = value; }
        }

        /// <summary>
        /// 组类型
        /// </summary>
        public int GroupProp
        {
            get { return groupProp; }
            set { groupProp = value; }
        }

        /// <summary>
        /// 能否删除
        /// </summary>
        public int IsCanDel
        {
            get { return isCanDel; }
            set { isCanDel = value; }
        }
    }
}
