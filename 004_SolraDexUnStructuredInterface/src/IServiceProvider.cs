/*
 * Contract for each plugin: the config loader creates an implementation by reflection and sets
 * these settings properties, and the plugin exposes index building and two search overloads.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.UnStructured.Interface
{
    public interface IServiceProvider
    {
        void BuildeIndex();
        List<Entity> Search(string a);

        List<Entity> Search(string s, int start, int limit, out int count);

        string Name
        {
            get;
            set;
        }

        string Type
        {
            get;
            set;
        }

        Connection Connction
        {
            get;
            set;
        }

        string IndexPath
        {
            get;
            set;
        }

        Url ViewUrl
        {
            get;
            set;
        }
    }    
}
