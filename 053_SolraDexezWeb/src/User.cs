/*
 * Holds the signed-in user's ids and names for the person, unit and organisation, plus a logon
 * flag. Framework.CurrentUser creates one per session with every string null and IsLogon false, so
 * logon code must fill these in.
 */
using SolraDex.ezWeb;

namespace SolraDex.ezWeb {
    public class User {
        string _userid;
        string _userName;
        string _logonName;
        string _unitId;
        string _unitName;
        string _orgId;
        string _orgName;
        bool _logon;

        public string UserID {
            get { return _userid; }
            set { _userid = value; }
        }
        public string UserName {
            get { return _userName; }
            set { _userName = value; }
        }

        public string LogonName {
            get { return _logonName; }
            set { _logonName = value; }
        }
        public string UnitID {
            get { return _unitId; }
            set { _unitId = value; }
        }
        public string UnitName {
            get { return _unitName; }
            set { _unitName = value; }
        }
        public string OrgID {
            get { return _orgId; }
            set { _orgId = value; }
        }
        public string OrgName {
            get { return _orgName; }
            set { _orgName = value; }
        }

        /// <summary>
        /// False until logon code sets it.
        /// </summary>
        public bool IsLogon {
            get { return _logon; }
            set { _logon = value; }
        }
    }
}
