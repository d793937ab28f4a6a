/*
 * Holds one A01 record as a flat set of mostly string and nullable value properties keyed by the
 * Guid A00, plus the collection of A02 records tied to it. The constructor creates that collection
 * up front, so code can add A02 items to a new A01 without a null check. Each A02 points back
 * through its own A00 and A01 properties.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.GBXXGL.Data.DataImportTool
{
    public class A01
    {
        public A01()
        {
            // The HashSet uses A02's default equality, which is by reference because A02 does not
            // override Equals. The same instance is stored once, but two instances with equal
            // values are both kept.
            this.A02 = new HashSet<A02>();
        }

        /// <summary>
        /// Non-nullable Guid: an instance that is never assigned keeps Guid.Empty.
        /// </summary>
        public Guid A00 { get; set; }
        public string A0101 { get; set; }
        public string A0102 { get; set; }
        public string A0104 { get; set; }
        /// <summary>
        /// Nullable date: an unset value stays null rather than DateTime.MinValue.
        /// </summary>
        public Nullable<System.DateTime> A0107 { get; set; }
        public string A0111B { get; set; }
        public string BJXA0111C { get; set; }
        public string A0114B { get; set; }
        public string BJXA0114C { get; set; }
        public string A0115B { get; set; }
        public string BJXA0115C { get; set; }
        public string A0117 { get; set; }
        public string A0127 { get; set; }
        public string A0128 { get; set; }
        public string A0131 { get; set; }
        public Nullable<System.DateTime> A0134 { get; set; }
        public Nullable<int> A0137 { get; set; }
        public string A0141 { get; set; }
        public Nullable<System.DateTime> A0144 { get; set; }
        public string A0151 { get; set; }
        public Nullable<System.DateTime> A0154 { get; set; }
        /// <summary>
        /// Nullable Guid, unlike the string-typed properties around it.
        /// </summary>
        public Nullable<System.Guid> A0157B { get; set; }
        public string BJXA0157C { get; set; }
        public string A0161 { get; set; }
        public string A0164 { get; set; }
        public string A0167 { get; set; }
        public string A0171 { get; set; }
        public string A0174 { get; set; }
        public string A0177 { get; set; }
        public string A0181A { get; set; }
        public string A0181B { get; set; }
        public string BJXA0108 { get; set; }
        public string A0183 { get; set; }
        public string A0184 { get; set; }
        public string A0187A { get; set; }
        public string A0187B { get; set; }
        public string A0191 { get; set; }
        public Nullable<System.Guid> BJXA0102B { get; set; }
        public string BJXA0103C { get; set; }
        public Nullable<int> BJXA0115 { get; set; }
        public Nullable<System.Guid> BJXA0116 { get; set; }
        public string BJXA0117 { get; set; }
        public Nullable<System.Guid> BJXA0112 { get; set; }
        public string BJXA0110 { get; set; }
        public string BJXA0111 { get; set; }
        public string BJXA0101 { get; set; }
        public string BJXA0106 { get; set; }
        public string BJXA0107 { get; set; }
        public string BJXA0109 { get; set; }
        public Nullable<System.Guid> BJXA0118 { get; set; }
        /// <summary>
        /// Nullable bool, so it has three states: true, false and null.
        /// </summary>
        public Nullable<bool> BJXA0120 { get; set; }
        /// <summary>
        /// Nullable long; the only 64-bit number in the class.
        /// </summary>
        public Nullable<long> BJXA0113 { get; set; }
        public Nullable<System.Guid> BJXA0119 { get; set; }
        public string BJXA0131 { get; set; }
        public Nullable<System.DateTime> BJXA0132 { get; set; }
        /// <summary>
        /// Nullable short, so values outside -32768 to 32767 do not fit.
        /// </summary>
        public Nullable<short> BJXA0198 { get; set; }
        public Nullable<bool> BJXA0133 { get; set; }
        public string A0801A { get; set; }
        public string A0830A { get; set; }
        public string A0801B { get; set; }
        public string A0830B { get; set; }
        public Nullable<System.DateTime> CurGradeTime { get; set; }
        public string A0501B { get; set; }
        public string A0144B { get; set; }
        public string A1501 { get; set; }
        public string A1401 { get; set; }
        public string A1701 { get; set; }
        public string A0601B { get; set; }
        public string A0806B { get; set; }
        public string A0806A { get; set; }
        public string A0111C { get; set; }
        public string A0114C { get; set; }
        /// <summary>
        /// String here, while A02 has a nullable Guid property of the same name, so copying between
        /// them needs a conversion.
        /// </summary>
        public string A0201B { get; set; }
        public string A1401A { get; set; }
        public string A1401B { get; set; }
        public string A1401C { get; set; }
        public string A1401D { get; set; }
        public string A1401F { get; set; }
        public string A1401G { get; set; }
        public string A1401H { get; set; }
        public string A0193 { get; set; }
        public string A0193C { get; set; }
        public string A0194 { get; set; }
        public string A0195 { get; set; }
        public Nullable<System.DateTime> A0504 { get; set; }

        /// <summary>
        /// Virtual and settable, so the constructor's empty set can be replaced wholesale; setting
        /// it to null makes later Add calls fail.
        /// </summary>
        public virtual ICollection<A02> A02 { get; set; }
    }
}
