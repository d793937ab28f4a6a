/*
 * Holds one row of node constant data as plain get/set properties with no validation. NODEID and
 * NODECONSTANTID match the columns that GetConstantPointData filters and joins on in
 * S_NODE_CONSTANT_R.
 */
using System;

namespace SolraDex.SystemManage.Data
{
	
public class S_Node_Constant_R
	{
	
        /// <summary>
        /// Each new instance gets a fresh Guid, so ID differs per object until a caller overwrites
        /// it; NODECONSTANTID and NODEID instead start as Guid.Empty.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        public S_Node_Constant_R() 
        { 
        }

        public Guid ID{
            set{ _id = value;}
            get{return _id;}
        }
        #region Property
        private Guid nodeconstantid;
        public Guid NODECONSTANTID
        {
            set{ nodeconstantid = value;}
            get{return nodeconstantid;}
        }
        private Guid nodeid;
        public Guid NODEID
        {
            set{ nodeid = value;}
            get{return nodeid;}
        }
        private string cname;
        public string CNAME
        {
            set{ cname = value;}
            get{return cname;}
        }
        private string cvalue;
        public string CVALUE
        {
            set{ cvalue = value;}
            get{return cvalue;}
        }
        private string cdesc;
        public string CDESC
        {
            set{ cdesc = value;}
            get{return cdesc;}
        }
        private string ctype;
        public string CTYPE
        {
            set{ ctype = value;}
            get{return ctype;}
        }
        /// <summary>
        /// Defaults to 0 when never set.
        /// </summary>
        private int porder;
        public int PORDER
        {
            set{ porder = value;}
            get{return porder;}
        }
	
		#endregion
	
	}

}
