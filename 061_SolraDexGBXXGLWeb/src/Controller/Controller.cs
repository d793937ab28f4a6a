/*
 * Defines two plain data holders with no behaviour of their own. One carries public string fields,
 * a flag and a list. The other wraps six strings in get/set properties. Neither class checks or
 * changes what is stored, so callers decide each value's meaning and format.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.Script.Serialization;
using SolraDex.GBXXGL.Web;
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Data;
using SolraDex.Report.Web;
using log4net;
using log4net.Config;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.Report.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Only childDmcod and isChild get starting values, so the other string fields start as null
    /// until a caller assigns them.
    /// </summary>
    public class LevClass
    {
        public string GKDmcod;
        public string parentDmcod;
        public string selDmcod;
        /// <summary>
        /// ArrayList is untyped, so readers must cast each item back from object.
        /// </summary>
        public ArrayList childDmcod;
        public string html;
        public string strKey;
        public string Type;
        public bool isChild = false;

        public LevClass()
        {
            // The list is created here so callers can add to it at once without a null check.
            childDmcod = new ArrayList();
        }
    }


    /// <summary>
    /// Each backing field starts as an empty string, so a new instance returns "" rather than null
    /// from every property until a setter stores something else, null included.
    /// </summary>
    public class PZInfo
    {
        private string _b00 = "";

        private string _b0101 = "";

        private string _yp = "";

        private string _sp = "";

        private string _kq = "";

        private string _kqdesc = "";

        public PZInfo()
        {

        }

        public string B00
        {
            get
            {
                return _b00;
            }
            set
            {
                _b00 = value;
            }
        }

        public string B0101
        {
            get
            {
                return _b0101;
            }
            set
            {
                _b0101 = value;
            }
        }

        public string YP
        {
            get
            {
                return _yp;
            }
            set
            {
                _yp = value;
            }
        }

        public string SP
        {
            get
            {
                return _sp;
            }
            set
            {
                _sp = value;
            }
        }

        public string KQ
        {
            get
            {
                return _kq;
            }
            set
            {
                _kq = value;
            }
        }

        public string KQDesc
        {
            get
            {
                return _kqdesc;
            }
            set
            {
                _kqdesc = value;
            }
        }


    }
}
