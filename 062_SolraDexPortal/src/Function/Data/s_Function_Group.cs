// The portal's function-group and function rows (tables s_function_group, s_function) that
// s_Function_GroupDAO fills, with the fields the DAO and the menu that walks them read. An older copy
// of both classes, without ICON_PATH, stands in 065 (SolraDex.Query.Data).
using System;
using System.Collections;

namespace SolraDex.Portal.Function.Data
{
    public class s_Function_Group
    {
        private IList children;
        private IList functions;

        public Guid GroupId { get; set; }
        public string GroupName { get; set; }
        public string Description { get; set; }
        public Guid ParentID { get; set; }
        public int Porder { get; set; }
        public int PubStaus { get; set; }
        public int SystemId { get; set; }
        public bool NoRights { get; set; }
        public string ICON_PATH { get; set; }

        /// <summary>Child groups, read once.</summary>
        public IList Children
        {
            get { return children ?? (children = new s_Function_GroupDAO().GetChildrenGroup(GroupId)); }
        }

        /// <summary>The group's published functions, read once.</summary>
        public IList Functions
        {
            get { return functions ?? (functions = new s_Function_GroupDAO().GetChildFunction(GroupId)); }
        }
    }

    public class s_Function
    {
        public Guid FunctionId { get; set; }
        public string FunctionName { get; set; }
        public string InpAbr { get; set; }
        public string Description { get; set; }
        public int Porder { get; set; }
        public int PubStatus { get; set; }
        public string CodeValue { get; set; }
        public string ICON_PATH { get; set; }
        public string URL { get; set; }
    }
}
