// Stand-in for Security.GXLicensing, the licence library 053's SecurityHelper calls (not in the repo).
// It ALWAYS refuses: License is false, IsCanUseOfDateNow() is false,
// LE is an empty entity (no expiry date, no user limit). It reads no licence file and makes no key.
// GetMachineCode() names this machine, for the message SecurityHelper shows.
using System;

namespace Security
{
    public class GXLicensing
    {
        private readonly LicensEntity le = new LicensEntity();

        public GXLicensing()
        {
        }

        /// <summary>The licence file path is accepted and ignored: no licence is ever granted.</summary>
        public GXLicensing(string licenseFile)
        {
        }

        public bool License
        {
            get { return false; }
        }

        public LicensEntity LE
        {
            get { return le; }
        }

        public bool IsCanUseOfDateNow()
        {
            return false;
        }

        public string GetMachineCode()
        {
            return Environment.MachineName;
        }
    }
}
