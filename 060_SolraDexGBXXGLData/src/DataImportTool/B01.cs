/*
 * Plain record of a Guid key B00 and four string values, with no behaviour.
 */
using System;

namespace SolraDex.GBXXGL.Data.DataImportTool
{
    public class B01
    {
        public Guid B00 { get; set; }
        public string B0101 { get; set; }
        public string B0104 { get; set; }
        public string B0144B { get; set; }
        public string B0131 { get; set; }

    }
}
