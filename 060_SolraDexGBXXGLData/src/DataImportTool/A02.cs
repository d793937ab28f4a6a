/*
 * Holds one A02 record as a property bag with an int ID, a Guid A00 of the same type as A01's key,
 * a separate Guid RECORDID and many optional values, plus a reference back to an A01 object. Only
 * a few properties are non-nullable value types, and those read as zero or Guid.Empty until
 * assigned.
 */
using System;

namespace SolraDex.GBXXGL.Data.DataImportTool
{
    public class A02
    {
        public int ID { get; set; }
        public System.Guid A00 { get; set; }
        /// <summary>
        /// Plain byte, not nullable: an unassigned instance holds 0, and values are limited to
        /// 0–255.
        /// </summary>
        public byte A0299 { get; set; }
        /// <summary>
        /// Nullable Guid, whereas A01.A0201B is a string.
        /// </summary>
        public Nullable<System.Guid> A0201B { get; set; }
        public string BJXA0201C { get; set; }
        public string A0203 { get; set; }
        public string A0205 { get; set; }
        public string A0207 { get; set; }
        public string A0209 { get; set; }
        public string A0211 { get; set; }
        public string A0213 { get; set; }
        public string A0215A { get; set; }
        public string A0215B { get; set; }
        public string A0217 { get; set; }
        public string A0219 { get; set; }
        public string A0221 { get; set; }
        /// <summary>
        /// Nullable int; A0223 and A0225 are the only int values apart from ID.
        /// </summary>
        public Nullable<int> A0223 { get; set; }
        public Nullable<int> A0225 { get; set; }
        public string A0229 { get; set; }
        public string A0233 { get; set; }
        public Nullable<System.Guid> A0235B { get; set; }
        public string BJXA0235C { get; set; }
        public Nullable<System.DateTime> A0237 { get; set; }
        public string A0239 { get; set; }
        public Nullable<System.Guid> A0241B { get; set; }
        public string BJXA0241C { get; set; }
        public Nullable<System.DateTime> A0243 { get; set; }
        public string A0245 { get; set; }
        public string A0247 { get; set; }
        public string BJXA0249 { get; set; }
        public Nullable<System.DateTime> A0253 { get; set; }
        public string A0255 { get; set; }
        public Nullable<System.Guid> A0257B { get; set; }
        public string BJXA0257C { get; set; }
        public Nullable<System.DateTime> A0259 { get; set; }
        public string A0261 { get; set; }
        public Nullable<System.Guid> A0263B { get; set; }
        public string BJXA0263C { get; set; }
        public Nullable<System.DateTime> A0265 { get; set; }
        public string A0267 { get; set; }
        public string A0269 { get; set; }
        public string BJXA0271 { get; set; }
        public Nullable<byte> BJXA0202 { get; set; }
        public string BJXA0203 { get; set; }
        /// <summary>
        /// Non-nullable byte among nullable neighbours, so it always carries a value, 0 by default.
        /// </summary>
        public byte BJXA0204 { get; set; }
        public Nullable<byte> BJXA0205 { get; set; }
        public Nullable<byte> BJXA0206 { get; set; }
        public Nullable<byte> BJXA0207 { get; set; }
        public Nullable<byte> BJXA0208 { get; set; }
        public string BJXA0209 { get; set; }
        public Nullable<System.DateTime> BJXA0213 { get; set; }
        public string BJXA0215 { get; set; }
        public string BJXA0217 { get; set; }
        public string BJXA0219 { get; set; }
        /// <summary>
        /// Non-nullable Guid separate from A00; it stays Guid.Empty unless set.
        /// </summary>
        public System.Guid RECORDID { get; set; }
        public byte BJXA0226 { get; set; }
        public string BJXA0223 { get; set; }
        public Nullable<byte> BJXA0225 { get; set; }
        public Nullable<bool> BJXA0228 { get; set; }
        public Nullable<byte> A0251B { get; set; }

        /// <summary>
        /// Back-reference to the owning A01; keeping it and A01.A02 consistent is up to the caller,
        /// as nothing here updates one from the other.
        /// </summary>
        public virtual A01 A01 { get; set; }
    }
}
