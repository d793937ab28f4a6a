/*
 * Defines two value types used by the report templates. Daily_RptTemplates holds a template's
 * stored settings and derives per-template database object names from its Tid. Cell holds one
 * cell's row, column, value and identifiers. Every new Daily_RptTemplates gets a fresh Tid, an
 * empty name and description, the current time for both dates and A01 as main table, so unset
 * instances are still usable. Cell's constructors parse their string arguments into integers.
 */
using System;
using NHibernate;
using SolraDex.XTDZ.Data;
using SolraDex.ezWeb;

namespace SolraDex.XTDZ.Data
{
    /// <summary>
    /// 表名:Daily_RptTemplates
    /// 说明：该类由工具自动生成，请保留当前工具生成文件中所有以方法以便以后重新生成
    /// </summary>
    public class Daily_RptTemplates
    {
        private Guid gid;
        private int crtDataTyp;
        private bool single;
        private int joinId;
        private int prnDailye;
        private string sqlView;
        private int type;

        public Daily_RptTemplates()
        {
        }

        #region Model
        public Guid Gid 
		{ 
			get{return gid;} 
			set{gid = value;} 
		}
        /// <summary>
        /// A new Guid per instance, so two templates never share derived names unless Tid is
        /// assigned explicitly.
        /// </summary>
        private Guid tid = System.Guid.NewGuid();
        public Guid Tid
        {
            get { return tid; }
            set { tid = value; }
        }
        private string name = "";
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string description = "";
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// Both timestamps are set when the object is constructed, and this class never refreshes
        /// them.
        /// </summary>
        private DateTime createdate = DateTime.Now;
        public DateTime Createdate
        {
            get { return createdate; }
            set { createdate = value; }
        }
        private DateTime updatedate = DateTime.Now;
        public DateTime Updatedate
        {
            get { return updatedate; }
            set { updatedate = value; }
        }

        public int CrtDataTyp
        {
            get { return crtDataTyp; }
            set { crtDataTyp = value; }
        }        
        private bool notInitSingle = true;      
        private string compt = "";
        public string Compt
        {
            get { return compt; }
            set { compt = value; }
        }    
        private string cmpodr="";
        public string Cmpodr
        {
            get { return cmpodr; }
            set { cmpodr = value; }
        }    
        public int JoinId
        {
            get { return joinId; }
            set { joinId = value; }
        }
       
        public int PrnDailye
        {
            get { return prnDailye; }
            set { prnDailye = value; }
        }
        /// <summary>
        /// Defaults to A01, which makes MainColumn return A00 until another table is set.
        /// </summary>
        private string mainTbl = "A01";
        public string MainTable
        {
            get {return mainTbl;}
            set {mainTbl = value;}
        }
        /// <summary>
        /// row_id,obj_id,info_id
        /// </summary>
        public string MainColumn 
        {
            // Maps A01, B01 and D01 to A00, B00 and D00. Any other table, including null, falls
            // back to A00 because the switch has no default branch.
            get 
            { 
                string colum = "A00";
                switch (MainTable)
                {
                    case "A01": colum = "A00"; break;
                    case "B01": colum = "B00"; break;
                    case "D01": colum = "D00"; break;
                }
                return colum;
            }
        }
        public string ViewName 
        {
            get 
            {
                // Appends Tid in its default 36-character hyphenated form, so the view name always
                // ends with the template's Guid text.
                string viewname = string.Format("Daily_TemplateView{0}", tid.ToString());
                return viewname;
            }
        }
        public string TempTableName
        {
            get
            {
                // Follows the same pattern as ViewName, giving each template its own temp table
                // name.
                string TempTabelname = string.Format("Daily_TemplateTempTable{0}", tid.ToString());
                return TempTabelname;
            }
        }
        public string SpName
        {
            get 
            {
                // string.Format renders the Guid in the same hyphenated form as ToString, so all
                // three derived names share one suffix.
                string spname = string.Format("Daily_AutoData{0}", tid);
                return spname;
            }
        }
        public string SqlView
        {
            get { return this.sqlView; }
            set { this.sqlView = value; }
        }
        
        public int Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
        #endregion Model
    }
    public class Cell
    {
        public Cell()
        { }
        /// <summary>
        /// Convert.ToInt32 turns a null argument into 0 and throws FormatException for non-numeric
        /// text. For example, row "3", col "5" and relried "12" give Row 3, Col 5 and Relrid 12.
        /// </summary>
        public Cell(string row, string col, string tid, string relried)
        {
            Col = Convert.ToInt32(col);
            Row = Convert.ToInt32(row);
            Tid = tid; Relrid = Convert.ToInt32(relried);
        }
        /// <summary>
        /// With this overload, Relrid stays 0 and Val stays 0.0.
        /// </summary>
        public Cell(string row, string col, string tid)
        {
            Col = Convert.ToInt32(col);
            Row = Convert.ToInt32(row);
            Tid = tid;
        }
        /// <summary>
        /// Only the position is set; Tid and the other strings stay null.
        /// </summary>
        public Cell(string row, string col)
        {
            Col = Convert.ToInt32(col);
            Row = Convert.ToInt32(row);
        }
        private int m_Col;
        public int Col { get { return m_Col; } set { m_Col = value; } }
        private int m_Row;
        public int Row { get { return m_Row; } set { m_Row = value; } }
        private int m_Relrid;
        public int Relrid { get { return m_Relrid; } set { m_Relrid = value; } }
        private double m_Val;
        public double Val { get { return m_Val; } set { m_Val = value; } }

        private int m_v_Type;
        public int v_Type { get { return m_v_Type; } set { m_v_Type = value; } }
        private string m_Tid;
        public string Tid { get { return m_Tid; } set { m_Tid = value; } }
        private string m_Cid;
        public string Cid { get { return m_Cid; } set { m_Cid = value; } }

        private string userID;
        public string UserID 
        { 
            get { return userID; }
            set { userID = value; }
        }

        private string m_Uid;
        public string Uid { get { return m_Uid; } set { m_Uid = value; } }

        private string m_Gid;
        public string Gid { get { return m_Gid; } set { m_Gid = value; } }
        
        private string m_paramValue;
        public string paramValue { get {return m_paramValue;} set {m_paramValue=value;} }
    }
}
