/*
 * Two holder classes for report settings. DataSourceItem keeps a data source's settings as strings
 * with defaults, and several of its setters normalize case or ignore empty input. FieldStyleItem
 * is a named map of style keys to values, filled by parsing a "key:value,key:value" string.
 * Callers set these properties and read them back; nothing here runs queries.
 */
namespace SolraDex.Report.Web.Controller.WordReport
{
    using SolraDex.Report.Data;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Every setting is a string, including numbers and flags, so readers must parse them; each
    /// default holds until its setter runs.
    /// </summary>
    internal class DataSourceItem
    {
        private string _dsname = "";
        private string _datasql = "";
        /// <summary>
        /// Defaults used when a setting is never assigned: position "A4" and direction "VH", while
        /// other defaults are "10" or "1" for sizes and "true", "false" or "0" for flags.
        /// </summary>
        private string _position = "A4";
        private string _direction = "VH";
        private string _merge = "false";
        private string _vdepend = "";
        private string _hdepend = "";
        private string _displaycolumn = "";
        private string _istable = "0";
        private string _colwidth = "10";
        private string _fontsize = "10";
        private string _linewidth = "1";
        private string _ishavehead = "true";
        private string _hidden = "false";
        private string _sheetOrder = "0";
        private string _constring = "";

        public string ColWidth
        {
            get
            {
                return this._colwidth;
            }
            // Setters that call ToLower or ToUpper throw NullReferenceException on null; the plain
            // setters store null as given.
            set
            {
                this._colwidth = value.ToLower();
            }
        }

        public string ConString
        {
            get
            {
                return this._constring;
            }
            set
            {
                // An empty string keeps the previous value, so a blank entry cannot clear the
                // connection string. Null passes this check and is stored.
                if (value != "")
                {
                    this._constring = value;
                }
            }
        }

        public string Direction
        {
            get
            {
                return this._direction;
            }
            set
            {
                // Uppercased, unlike the other normalized settings, so "vh" is stored as "VH",
                // matching the default's form.
                this._direction = value.ToUpper();
            }
        }

        public string DisplayColumn
        {
            get
            {
                return this._displaycolumn;
            }
            set
            {
                this._displaycolumn = value;
            }
        }

        public string FontSize
        {
            get
            {
                return this._fontsize;
            }
            set
            {
                this._fontsize = value.ToLower();
            }
        }

        public string HDepend
        {
            get
            {
                return this._hdepend;
            }
            set
            {
                this._hdepend = value.ToLower();
            }
        }

        public string Hidden
        {
            get
            {
                return this._hidden;
            }
            set
            {
                // Empty input is ignored, so the value stays "false" unless something non-empty is
                // given; the case is kept as supplied.
                if (value != "")
                {
                    this._hidden = value;
                }
            }
        }

        public string IsHaveHead
        {
            get
            {
                return this._ishavehead;
            }
            set
            {
                this._ishavehead = value.ToLower();
            }
        }

        public string IsTable
        {
            get
            {
                return this._istable;
            }
            set
            {
                this._istable = value.ToLower();
            }
        }

        public string LineWidth
        {
            get
            {
                return this._linewidth;
            }
            set
            {
                this._linewidth = value.ToLower();
            }
        }

        public string Merge
        {
            get
            {
                return this._merge;
            }
            set
            {
                this._merge = value.ToLower();
            }
        }

        public string Name
        {
            get
            {
                return this._dsname;
            }
            set
            {
                this._dsname = value;
            }
        }

        public string Position
        {
            get
            {
                return this._position;
            }
            set
            {
                this._position = value;
            }
        }

        public string SheetOrder
        {
            get
            {
                return this._sheetOrder;
            }
            set
            {
                // Empty input keeps the current order, "0" by default.
                if (value != "")
                {
                    this._sheetOrder = value;
                }
            }
        }

        public string SQL
        {
            get
            {
                return this._datasql;
            }
            set
            {
                this._datasql = value;
            }
        }

        public string VDepend
        {
            get
            {
                return this._vdepend;
            }
            set
            {
                this._vdepend = value.ToLower();
            }
        }
    }

    /// <summary>
    /// Pairs a name with a style dictionary. Assigning FieldStyle replaces the whole dictionary, so
    /// later ReadStringToDic calls add to the new one.
    /// </summary>
    internal class FieldStyleItem
    {
        private string _Name = "";
        private Dictionary<string, string> fieldStyle = new Dictionary<string, string>();

        public Dictionary<string, string> FieldStyle
        {
            get
            {
                return this.fieldStyle;
            }
            set
            {
                this.fieldStyle = value;
            }
        }

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }

        public void ReadStringToDic(string strFieldStyle)
        {
            // "color:red,size:12" gives color→red and size→12. Text is not trimmed, so "a: b"
            // stores " b", and "a:b:c" keeps only b.
            string[] strArray = strFieldStyle.Split(new char[] { ',' });
            for (int i = 0; i < strArray.Length; i++)
            {
                string[] strArray2 = strArray[i].Split(new char[] { ':' });
                // A pair without ':' throws IndexOutOfRangeException, and a repeated key throws
                // ArgumentException from Add; pairs added before the failure stay in the
                // dictionary.
                this.fieldStyle.Add(strArray2[0], strArray2[1]);
            }
        }
    }
}
