#if !NET3
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace System.Xml.Schema
{
  /// <summary>
  /// Provides extension methods for the LINQ to XML schema validation API.
  /// </summary>
  public static class Extensions
  {
  }
}
#endif
