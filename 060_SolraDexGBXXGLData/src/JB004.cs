/*
 * Holds one code record as plain fields behind get/set properties, with no logic or validation of
 * its own. Every string field starts as an empty string rather than null, the three int fields
 * start at 0 and IsCanUse starts false, so a new instance can be read before anything is set. It
 * has the same fields as JB02 except NodeID, so nothing in it ties the record to a node.
 */
using System;

namespace  SolraDex.GBXXGL.Data
{
    public class JB004
    {
        /// <summary>
        /// Each property only reads or writes its backing field, so assigning null replaces the
        /// empty-string default.
        /// </summary>
        private String dmcod="";
        private String dmGrp="";
        private String dmCpt="";
        private String dmLevCod="";
        private String dmAbr1="";
        private String dmAbr2="";
        private String inpAbr="";
        private String dmHnd="";
        private int inpFrq;
        private int yesPrv;
        private int attribute;
        private bool isCanUse;
        public JB004()
        {
        }

        public String Dmcod
        {
            get{return dmcod;}
            set{dmcod = value;}
        }

        public String DmGrp
        {
            get{return dmGrp;}
            set{dmGrp = value;}
        }

        public String DmCpt
        {
            get{return dmCpt;}
            set{dmCpt = value;}
        }

        public String DmLevCod
        {
            get{return dmLevCod;}
            set{dmLevCod = value;}
        }

        public String DmAbr1
        {
            get{return dmAbr1;}
            set{dmAbr1 = value;}
        }

        public String DmAbr2
        {
            get{return dmAbr2;}
            set{dmAbr2 = value;}
        }

        public String InpAbr
        {
            get{return inpAbr;}
            set{inpAbr = value;}
        }

        public String DmHnd
        {
            get{return dmHnd;}
            set{dmHnd = value;}
        }

        public int InpFrq
        {
            get{return inpFrq;}
            set{inpFrq = value;}
        }

        public int YesPrv
        {
            get{return yesPrv;}
            set{yesPrv = value;}
        }

        public int Attribute
        {
            get{return attribute;}
            set{attribute = value;}
        }
        public bool IsCanUse
        {
            get
            {
                return this.isCanUse;
            }
            set
            {
                this.isCanUse = value;
            }
        }
    }
}
