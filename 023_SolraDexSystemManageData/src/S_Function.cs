/*
 * Plain property bag for a function entry attached to a node, holding identifiers, display text, a
 * URL, a code value, ordering and status values. Every property reads and writes its private
 * backing field with no validation or conversion, so until assigned the Guid properties hold
 * Guid.Empty, the int ones zero and the strings null.
 */
using System;

namespace SolraDex.SystemManage.Data
{
    public class S_Function
    {
        #region 变量定义
        private int _PubStatus;
        private Guid _NodeId;
        private string _ICON_PATH;
        private string _Description;
        private int _Porder;
        private string _CodeValue;
        private string _FunctionName;
        private string _URL;
        private Guid _FunctionId;
        private string _Isflag;
        #endregion

        public int PubStatus
        {
            get { return _PubStatus; }
            set { _PubStatus = value; }
        }
        public Guid NodeId
        {
            get { return _NodeId; }
            set { _NodeId = value; }
        }
        public string ICON_PATH
        {
            get { return _ICON_PATH; }
            set { _ICON_PATH = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public int Porder
        {
            get { return _Porder; }
            set { _Porder = value; }
        }
        public string CodeValue
        {
            get { return _CodeValue; }
            set { _CodeValue = value; }
        }
        public string FunctionName
        {
            get { return _FunctionName; }
            set { _FunctionName = value; }
        }
        public string URL
        {
            get { return _URL; }
            set { _URL = value; }
        }
        public Guid FunctionId
        {
            get { return _FunctionId; }
            set { _FunctionId = value; }
        }
        public string Isflag
        {
            get { return _Isflag; }
            set { _Isflag = value; }
        }

    }
}
