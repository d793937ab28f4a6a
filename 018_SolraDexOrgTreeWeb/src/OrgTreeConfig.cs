/*
 * Carries the display flags for a tree builder as virtual string properties. In this base class
 * every getter returns an empty string, and assigning through a base instance leaves the getters
 * unchanged. Flags therefore only take effect through a subclass such as OrgTreeConfig_NX, which
 * overrides them with backing fields. The actions fall back to a plain instance for unmatched
 * areas and then read empty values.
 */
namespace SolraDex.OrgTree.Web
{
    public class OrgTreeConfig
    {
        public virtual string HasJb02 {
            get
            {
                return "";
            }
            set
            {
                value = "";
            }
        }
        public virtual string IsQY {
            get
            {
                return "";
            }
            set
            {
                value = "";
            }
        }
        public virtual string Isvirtual
        {
            get
            {
                return "";
            }
            set
            {
                value = "";
            }
        }
        public virtual string rootName
        {
            get
            {
                return "";
            }
            set
            {
                value = "";
            }
        }
        public virtual string CheckBoxType
        {
            get
            {
                return "";
            }
            set
            {
                value = "";
            }
        }
        public virtual string IsSetChildChecked
        {
            get
            {
                return "";
            }
            set
            {
                value = "";
            }
        }
    }
}
