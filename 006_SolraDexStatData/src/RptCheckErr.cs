/*
 * Holds one validation finding for a report cell: the range checked, the rule type, the scope and
 * description, the outcome, and the user, table and catalog ids with the row and column where it
 * applies. Every member is a plain stored value with no checking. Unlike in CellNode, the row and
 * column are kept as strings.
 */
using System.Collections;
using System.Resources;

namespace SolraDex.Stat.Data
{
	public class RptCheckErr{
		public RptCheckErr(){
		}
        //校验范围
        private ArrayList m_checkRange;
        /// <summary>
        /// Null until a caller assigns a list. The ArrayList is held by reference, so later changes
        /// made through the caller's list show up here.
        /// </summary>
        public ArrayList checkRange
        {
            set { m_checkRange = value; }
            get { return m_checkRange; }
        }
        //校验结果
        private string m_checkResult;
        public string checkResult
        {
            set { m_checkResult = value; }
            get { return m_checkResult; }
        }
        //校验方式
        private string m_checkScope;
        public string checkScope
        {
            set { m_checkScope = value; }
            get { return m_checkScope; }
        }
        
        //校验描述
        private string m_checkDesc;
        public string checkDesc
        {
            set { m_checkDesc = value; }
            get { return m_checkDesc; }
        }
        
        //规则类别
        private string m_checkType;
        public string checkType
        {
            set { m_checkType = value; }
            get { return m_checkType; }
        }

        //UID,用户id;
        private string m_uid;
        public string uid
        {
            set { m_uid = value; }
            get { return m_uid; }
        }
        //TID,表Id
        private string m_tid;
        public string tid
        {
            set { m_tid = value; }
            get { return m_tid; }
        }
        //CID，目录id
        private string m_cid;
        public string cid
        {
            set { m_cid = value; }
            get { return m_cid; }
        }
        //行号
        private string m_row;
        /// <summary>
        /// Kept as text, so a caller comparing it with an int position must parse it first.
        /// </summary>
        public string row
        {
            set { m_row = value; }
            get { return m_row; }
        }
        //列号
        private string m_col;
        public string col
        {
            set { m_col = value; }
            get { return m_col; }
        }
	}
}
