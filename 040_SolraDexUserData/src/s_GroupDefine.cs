/*
 * Serializable group definition that finds its child table definitions through
 * s_FieldsDefineDao.GetInfsetDefine, keyed by GrpCod and Systemid. HaveChildren and Children both
 * run that query on every read and cache nothing. Each child s_InfsetDefine receives TblCod,
 * TableDsc and this group's Systemid, which it then uses to load its own field definitions, so
 * Systemid flows down the tree.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace SolraDex.User.Data
{
    /// <summary>
    /// s_GroupDefine Data Model.
    /// </summary>
    [Serializable]
    public class s_GroupDefine
    {
        #region Field
        /// <summary>
        /// haveChildren and children only hold the result of the latest read of HaveChildren or
        /// Children.
        /// </summary>
        private bool haveChildren = false;
        private System.Collections.IList children;
        private string _GroupDsc;
        private string _TableCod;
        /// <summary>
        /// IsCanDel is an int here but a bool in s_InfsetDefine and s_FieldsDefine.
        /// </summary>
        private int _IsCanDel;
        private byte _GroupProp;
        private string _FieldCod;
        private string _GrpCod;
        private string _Systemid;
        public s_GroupDefine()
        {
        }
        #endregion

        #region Property
        public bool HaveChildren
        {
            get
            {
                DataTable dt = new s_FieldsDefineDao().GetInfsetDefine(GrpCod,Systemid);
                // Zero rows give false, any positive count true.
                if (dt.Rows.Count < 1)
                {
                    haveChildren = false;
                }
                else
                {
                    haveChildren = true;
                }
                return haveChildren;
            }

        }
        public System.Collections.IList Children
        {
            get
            {
                // A new list per read, so reading Children twice runs the query twice and returns
                // two distinct lists.
                children = new System.Collections.ArrayList();
                DataTable dt = new s_FieldsDefineDao().GetInfsetDefine(GrpCod,Systemid);
                s_InfsetDefine func;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    func = new s_InfsetDefine();
                    // TblCod and TableDsc come from ToString(), so NULL columns become "";
                    // TableDEsc and GrpCod of the child are left null.
                    func.TblCod = dt.Rows[i]["TblCod"].ToString();
                    func.TableDsc = dt.Rows[i]["TableDsc"].ToString();
                    func.Systemid = Systemid;
                    children.Add(func);
                }
                return children;
            }

        }
        /// <summary>
        /// GroupDsc
        /// </summary>
        public string GroupDsc
        {
            get { return _GroupDsc; }
            set { _GroupDsc = value; }
        }

        /// <summary>
        /// TableCod
        /// </summary>
        public string TableCod
        {
            get { return _TableCod; }
            set { _TableCod = value; }
        }

        /// <summary>
        /// IsCanDel
        /// </summary>
        public int IsCanDel
        {
            get { return _IsCanDel; }
            set { _IsCanDel = value; }
        }

        /// <summary>
        /// GroupProp
        /// </summary>
        public byte GroupProp
        {
            get { return _GroupProp; }
            set { _GroupProp = value; }
        }

        /// <summary>
        /// FieldCod
        /// </summary>
        public string FieldCod
        {
            get { return _FieldCod; }
            set { _FieldCod = value; }
        }

        /// <summary>
        /// GrpCod
        /// </summary>
        public string GrpCod
        {
            get { return _GrpCod; }
            set { _GrpCod = value; }
        }

        /// <summary>
        /// Systemid
        /// </summary>
        public string Systemid
        {
            get { return _Systemid; }
            set { _Systemid = value; }
        }
        #endregion

    }
}
