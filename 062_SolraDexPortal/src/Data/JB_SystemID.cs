// The portal's system list entries (table jb_systemid) that s_Function_GroupDAO builds for the
// main page, with the fields the DAO sets (040 and 012 have other JB_SystemID classes without
// SystemFullName). Jb_SystemExt adds what the SSO branch knows of each system's location.
namespace SolraDex.Portal.Data
{
    public class JB_SystemID
    {
        public int SystemID { get; set; }
        public string SystemName { get; set; }
        public string SysNavUrl { get; set; }
        public int Porder { get; set; }
        public string SystemFullName { get; set; }
    }

    public class Jb_SystemExt : JB_SystemID
    {
        public string LocationURL { get; set; }
        public bool IsLocal { get; set; }
    }
}
