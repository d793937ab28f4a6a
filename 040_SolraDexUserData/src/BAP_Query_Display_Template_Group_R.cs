/*
 * Holds one row linking a display template to a group, as plain properties: the link's own RID
 * plus the DisplayTemplateID and GroupID it joins.
 */
using System;

namespace SolraDex.User.Data
{
    public class BAP_Query_Display_Template_Group_R
    {
        public BAP_Query_Display_Template_Group_R()
        {
          
        }
		private Guid _RID;
		private Guid _DisplayTemplateID;
		private Guid _GroupID;

		public Guid RID { 
			 get{return _RID;}
			set{ _RID = value;}
		}
		public Guid DisplayTemplateID { 
			 get{return _DisplayTemplateID;}
			set{ _DisplayTemplateID = value;}
		}
		public Guid GroupID { 
			 get{return _GroupID;}
			set{ _GroupID = value;}
		}

    }
}
