/*
 * Contract for turning a Formula into a list of parse results.
 */
using System.Collections.Generic;

namespace SolraDex.XTDZ.Data
{
    public interface IParser
    {
        List<IParseResult> Parse(Formula formula);
    }
}
