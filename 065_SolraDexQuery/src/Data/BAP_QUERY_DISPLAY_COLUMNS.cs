/*
 * A plain data holder for one display column of a display template, linked to its template by
 * DisplayTemplateId. It carries the column's name, data type, TblCod, FldCod and DmGrp codes, its
 * source, ordering index, link settings, and visible and filter flags. ColumnId starts as a fresh
 * Guid, and every string field starts as the empty string, so a new instance reads no null text
 * until a caller assigns null.
 */
using System;

namespace SolraDex.Query.Data
{
    public class BAP_QUERY_DISPLAY_COLUMNS
    {
        /// <summary>
        /// A new instance gets a random key; a loaded value replaces it.
        /// </summary>
        private System.Guid columnId =System.Guid.NewGuid();

        /// <summary>
        /// Guid.Empty until set, which means the column belongs to no display template.
        /// </summary>
        private System.Guid displayTemplateId;

        private string columnName = "";

        private string dataType = "";

        private string tblCod = "";

        private string fldCod = "";

        private string dmGrp = "";

        private string columnSource = "";

        /// <summary>
        /// Ordering index; it defaults to 0.
        /// </summary>
        private int pIndex;

        private string link_Url = "";

        private string link_Style = "";

        private string link_Event = "";

        /// <summary>
        /// Both flags default to false, so a new column is hidden and not a filter until set.
        /// </summary>
        private bool isVisible;

        private bool isFilter;

        public BAP_QUERY_DISPLAY_COLUMNS()
        {
        }

        public System.Guid ColumnId
        {
            get
            {
                return this.columnId;
            }
            set
            {
                this.columnId = value;
            }
        }

        public System.Guid DisplayTemplateId
        {
            get
            {
                return this.displayTemplateId;
            }
            set
            {
                this.displayTemplateId = value;
            }
        }

        public string ColumnName
        {
            get
            {
                return this.columnName;
            }
            set
            {
                this.columnName = value;
            }
        }

        public string DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                this.dataType = value;
            }
        }

        public string TblCod
        {
            get
            {
                return this.tblCod;
            }
            set
            {
                this.tblCod = value;
            }
        }

        public string FldCod
        {
            get
            {
                return this.fldCod;
            }
            set
            {
                this.fldCod = value;
            }
        }

        public string DmGrp
        {
            get
            {
                return this.dmGrp;
            }
            set
            {
                this.dmGrp = value;
            }
        }

        public string ColumnSource
        {
            get
            {
                return this.columnSource;
            }
            set
            {
                this.columnSource = value;
            }
        }

        public int PIndex
        {
            get
            {
                return this.pIndex;
            }
            set
            {
                this.pIndex = value;
            }
        }

        public string Link_Url
        {
            get
            {
                return this.link_Url;
            }
            set
            {
                this.link_Url = value;
            }
        }

        public string Link_Style
        {
            get
            {
                return this.link_Style;
            }
            set
            {
                this.link_Style = value;
            }
        }

        public string Link_Event
        {
            get
            {
                return this.link_Event;
            }
            set
            {
                this.link_Event = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                this.isVisible = value;
            }
        }

        public bool IsFilter
        {
            get
            {
                return this.isFilter;
            }
            set
            {
                this.isFilter = value;
            }
        }
    }
}
