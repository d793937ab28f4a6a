/*
 * Holds one query-function row as plain properties: table code, function ids, ordering and display
 * text, filter condition, enable flags and the role's right value. It only stores and returns
 * values and has no logic of its own.
 */
using System;
using SolraDex.BAP.Util;

namespace SolraDex.User.Data
{
    public class s_Qry_Function
    {
        //表名
        private string _TblCod;
        //查询功能Id
        private Guid _FntID;
        //是否为系统功能
        private byte _Fnt99;
        //安对n_FntId1 升序
        private Int32 _FntId1;
        //系统功能描述，系统维护
        private string _FntPmt;
        //权限值
        private String rightValue;
        //展现形式
        private string _FntMode;
        //类型值
        private string _TypeValue;
        //类型名
        private string _FldTyp;
        //大小写否
        private string _DmGrp;
        //节点分类
        private Guid _NodeID;
        //功能名称
        private string _FntName;
        //功能描述
        private string _FntDesc;
        //过滤条件
        private string _LimitCdt;
        //查询时是否有效
        private byte _QryEnable;
        //显示结构是否有效
        private byte _DisplayEnable;






        //构造函数
        public s_Qry_Function()
        {
        }




        public string TblCod
        {
            get { return _TblCod; }
            set { _TblCod = value; }
        }




        public Guid FntID
        {
            get { return _FntID; }
            set { _FntID = value; }
        }




        public byte Fnt99
        {
            get { return _Fnt99; }
            set { _Fnt99 = value; }
        }




        public Int32 FntId1
        {
            get { return _FntId1; }
            set { _FntId1 = value; }
        }




        public string FntPmt
        {
            get { return _FntPmt; }
            set { _FntPmt = value; }
        }




        /// <summary>
        /// The right value is kept as a string, unlike the byte flags, so callers compare it as
        /// text.
        /// </summary>
        public string RightValue
        {
            get { return rightValue; }
            set { rightValue = value; }
        }




        public string FntMode
        {
            get { return _FntMode; }
            set { _FntMode = value; }
        }




        public string TypeValue
        {
            get { return _TypeValue; }
            set { _TypeValue = value; }
        }




        public string FldTyp
        {
            get { return _FldTyp; }
            set { _FldTyp = value; }
        }




        public string DmGrp
        {
            get { return _DmGrp; }
            set { _DmGrp = value; }
        }




        public Guid NodeID
        {
            get { return _NodeID; }
            set { _NodeID = value; }
        }





        public string FntName
        {
            get { return _FntName; }
            set { _FntName = value; }
        }




        public string FntDesc
        {
            get { return _FntDesc; }
            set { _FntDesc = value; }
        }




        public string LimitCdt
        {
            get { return _LimitCdt; }
            set { _LimitCdt = value; }
        }




        /// <summary>
        /// Stored as a byte flag. The SQL elsewhere adds QryEnable, DisplayEnable and RCTJEnable
        /// and treats a sum above zero as enabled; this class has no RCTJEnable property.
        /// </summary>
        public byte QryEnable
        {
            get { return _QryEnable; }
            set { _QryEnable = value; }
        }




        public byte DisplayEnable
        {
            get { return _DisplayEnable; }
            set { _DisplayEnable = value; }
        }



    }
}
