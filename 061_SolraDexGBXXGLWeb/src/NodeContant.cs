/*
 * Holds one node's constant strings as filled by NodeConstantOption.GetCurrentNodeContant: three
 * level strings, HB_ZB09, three numbered ZB09 strings, Reward_ZB03, two numbered ZB03 strings and
 * an integer flag. Each string holds a comma-separated list of values. JB03 is computed on every
 * read from the three level strings, and every other property simply stores what it is given.
 */
namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// 节点常量定义
    /// </summary>
    public class NodeContant
    {
        #region Fields
        /// <summary>
        /// String fields stay null until set. GetCurrentNodeContant leaves a field null when its
        /// slot has no rows.
        /// </summary>
        private string bj_jb03;
        private string sj_jb03;
        private string xj_jb03;
        private string hb_zb09;
        private string zb09_1;
        private string zb09_2;
        private string zb09_3;
        private string reward_zb03;
        private string zb03_1;
        private string zb03_2;

        /// <summary>
        /// GetCurrentNodeContant sets this to 0 when its slot is empty, and otherwise to the parsed
        /// slot value.
        /// </summary>
        private int ishaveGK;//是否具有处级标识



        #endregion

        #region Props

        /// <summary>
        /// 本级节点领导干部级别
        /// </summary>
        public string BJ_JB03
        {
            get { return this.bj_jb03; }
            set { this.bj_jb03 = value; }
        }

        /// <summary>
        /// 上级节点领导干部级别
        /// </summary>
        public string SJ_JB03
        {
            get { return this.sj_jb03; }
            set { this.sj_jb03 = value; }
        }

        /// <summary>
        /// 下级节点领导干部级别
        /// </summary>
        public string XJ_JB03
        {
            get { return this.xj_jb03; }
            set { this.xj_jb03 = value; }
        }

        /// <summary>
        /// 当前节点领导干部级别
        /// </summary>
        public string JB03
        {
            get
            {
                // Concatenates BJ_JB03, SJ_JB03 and XJ_JB03 in that order, skipping any that equal
                // the empty string: "a", "", "c" gives "a,c".
                string t = this.bj_jb03;
                t = this.sj_jb03 == "" ? t : (t == "" ? this.sj_jb03 : t + "," + this.sj_jb03);
                t = this.xj_jb03 == "" ? t : (t == "" ? this.xj_jb03 : t + "," + this.xj_jb03);
                return t;
            }
        }

        /// <summary>
        /// 后备干部条件
        /// </summary>
        public string HB_ZB09
        {
            get { return this.hb_zb09; }
            set { this.hb_zb09 = value; }
        }

        /// <summary>
        /// 选拔条件串1
        /// </summary>
        public string ZB09_1
        {
            get { return this.zb09_1; }
            set { this.zb09_1 = value; }
        }

        /// <summary>
        /// 选拔条件串2
        /// </summary>
        public string ZB09_2
        {
            get { return this.zb09_2; }
            set { this.zb09_2 = value; }
        }

        /// <summary>
        /// 选拔条件串3
        /// </summary>
        public string ZB09_3
        {
            get { return this.zb09_3; }
            set { this.zb09_3 = value; }
        }

        public string Reward_ZB03
        {
            get { return this.reward_zb03; }
            set { this.reward_zb03 = value; }
        }

        public string ZB03_1
        {
            get { return this.zb03_1; }
            set { this.zb03_1 = value; }
        }

        public string ZB03_2
        {
            get { return this.zb03_2; }
            set { this.zb03_2 = value; }
        }

        /// <summary>
        /// 是否具有处级指标
        /// </summary>
        public int IsHaveGK
        {
            get { return this.ishaveGK; }
            set { this.ishaveGK = value; }
        }
        #endregion

        #region conductor 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public NodeContant(string bjjb03, string xjjb03, string sjjb03, string hbzb09, string zb091, string zb092, string zb093, string rewardzb03, string zb031, string zb032,int havegk)
        {
            // xjjb03 is the second parameter and sjjb03 the third, the reverse of the property
            // order, so positional callers must pass the XJ value before the SJ value.
            this.BJ_JB03 = bjjb03;
            this.SJ_JB03 = sjjb03;
            this.XJ_JB03 = xjjb03;
            this.HB_ZB09 = hbzb09;
            this.ZB09_1 = zb091;
            this.ZB09_2 = zb092;
            this.ZB09_3 = zb093;
            this.Reward_ZB03 = rewardzb03;
            this.ZB03_1 = zb031;
            this.ZB03_2 = zb032;
            // havegk is stored as given; unlike GetCurrentNodeContant, no parsing or default of 0
            // happens here.
            this.IsHaveGK = havegk; 
        }

        /// <summary>
        /// default 构造函数
        /// </summary>
        public NodeContant()
        {
        }
        #endregion
    }
}
