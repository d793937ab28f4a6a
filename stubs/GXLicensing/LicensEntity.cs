// Stand-in for Security.LicensEntity, the licence contents 053's SecurityHelper reads (expiry date and
// user limit in Parameters). The stand-in licence library grants nothing, so it stays empty.
using System;

namespace Security
{
    public class LicensEntity
    {
        public DateTime DateTime { get; set; }

        public string Parameters { get; set; }
    }
}
