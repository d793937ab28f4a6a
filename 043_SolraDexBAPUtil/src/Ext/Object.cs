/*
 * Defines Object as a string-keyed dictionary holding values of any type.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace SolraDex.BAP.Util.Ext
{
    public class Object : Dictionary<string, object>
    {
    }
}
